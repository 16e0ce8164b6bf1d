/*
 * Keeps a fixed pool of MAX_COUNT item cells as a sliding window over a longer list of MAX_SIZE
 * entries. The window covers data indexes from startList up to endList, and matcher maps each
 * child cell to its offset in that window, so child j shows entry startList + matcher[j].
 * UpdateList (as the panel scrolls) and LazySetCenter (to jump to an entry) roll the window by
 * recycling the cell at one edge to the other edge. Subclasses fill cell data through the
 * SetItemInfos events and GetCount. Init must run first because it sets the cell size and resets
 * matcher.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ListControllerBase : ControllerBase
    {
        [SerializeField]
        protected UIGrid gridToUse;
        [SerializeField]
        protected ListItemAdd listItemAdd;

        [HideInInspector] public float cellSize;

        
        /// <summary>
        /// First data index held by the window. endList is one past the last index and starts at
        /// MAX_COUNT.
        /// </summary>
        protected int startList;
        protected int endList = MAX_COUNT;
        

        [SerializeField]
        protected UICenterSystem centerSystem;

        private int max_size = MAX_COUNT;
        protected int selectedFriendIndex = -1;
		
		/// <summary>
		/// Cells moved per roll step; each roll repeats addingAmount + precount times.
		/// </summary>
		protected int addingAmount = 1;
        

        
        [SerializeField]
        protected List<UISprite> shadows;
        [SerializeField]
        protected List<int> matcher;

        

        protected float offset;
        public int precount;
        public bool onMove;

        

        public event Action MaxSizeChanged;

        /// <summary>
        /// Maps a data index to the matcher index of its cell. LazySetCenter logs an error and does
        /// nothing without it.
        /// </summary>
        public event Func<int, int> GetCount;
        public event Action SetItemInfosStart;
        public event Action SetItemInfosEnd;
        public event Action AfterList;

        #region Property 

        public int MAX_SIZE
        {
            get { return max_size; }
            set
            {
                max_size = value;

                // Shadows show only for a non-empty list shorter than CELLS_IN_PANEL with no
                // center system, such as MAX_SIZE 3. A size of 0, or of 5 and up, hides them.
                if (shadows != null && max_size != 0 && centerSystem == null && max_size < CELLS_IN_PANEL)
                {
                    foreach (UISprite shadow in shadows)
                    {
                        shadow.gameObject.SetActive(true);
                    }
                }
                else
                {
                    foreach (UISprite shadow in shadows)
                    {
                        shadow.gameObject.SetActive(false);
                    }
                }

                if (MaxSizeChanged != null)
                {
                    MaxSizeChanged();
                }
            }
        }

        public UIGrid.Arrangement Arrange
        {
            get { return gridToUse.arrangement; }
        }
        #endregion
        /// <summary>
        /// Uses cell width for horizontal grids and cell height otherwise; cellSize keeps its value
        /// when there is no grid.
        /// </summary>
        public void SetCellSize()
        {
            if (gridToUse != null)
            {
                if (gridToUse.arrangement == UIGrid.Arrangement.Horizontal)
                {
                    cellSize = gridToUse.cellWidth;
                }
                else//vertical
                {
                    cellSize = gridToUse.cellHeight;
                }
            }
        }

        public static int MAX_COUNT = 12;
        private static int CELLS_IN_PANEL = 5;

        /// <summary>
        /// With MAX_COUNT 12 these are 6, 3.6 and 8.4. They are computed once when the type loads,
        /// so later changes to MAX_COUNT do not update them.
        /// </summary>
        protected static int HALF_COUNT = MAX_COUNT / 2;
        protected static float SmallLimit = MAX_COUNT * 0.3f;
        protected static float BigLimit = MAX_COUNT * 0.7f;

        #region initializer
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
			
            SetCellSize();
            matcher = new List<int>();
        }
        #endregion

        protected override void OnDestroy(){}

        protected virtual void InitList()
        {
			
        }

        #region list methods

        public virtual int SortByCount(Transform a, Transform b)
        {
            throw new NullReferenceException();
        }

        public void LazySetCenter(int target)
        {
            int temptarget = target;

            if (GetCount == null)
            {
                Debug.LogError("Add GetCount Func in child class");
                return;
            }

            // Moves the window first so that the target falls inside it. For example, startList 0,
            // endList 12, target 14 and addingAmount 1 give three AddItemToEnd calls, ending with
            // endList 15.
            if (temptarget >= startList && temptarget < endList)
            {
            }
            else if (temptarget >= endList)
            {
                int temp = endList;
                for (int i = 0; i < temptarget - temp + 1; i += addingAmount)
                {
                    AddItemToEnd();
                }
            }
            else
            {
                int temp = startList;
                for (int i = temp; i > temptarget; i -= addingAmount)
                {
                    AddItemToStart();
                }
            }

            int countInfo = -1;
            countInfo = GetCount(temptarget);

            // Then keeps the target's cell away from the window edges. An offset below 3.6 pulls
            // entries in at the start, and one above 8.4 pulls them in at the end, while room
            // remains on that side.
            if (matcher[countInfo] < SmallLimit && startList > 0)
            {
                for (int i = matcher[countInfo]; i < (int)SmallLimit + 1 && startList > 0; i++)
                {
                    AddItemToStart();
                }
            }
            else if (matcher[countInfo] > BigLimit && endList < MAX_SIZE)
            {
                for (int i = matcher[countInfo]; i > BigLimit && endList < MAX_SIZE; i--)
                {
                    AddItemToEnd();
                }
            }

            // Centers on the child whose offset plus startList equals the target, and sets onMove,
            // which pauses UpdateList.
            for (int i = 0; i < matcher.Count; i++)
            {
                if (matcher[i] + startList == temptarget)
                {
                    centerSystem.SetCenter(listItemAdd.transform.GetChild(i));
                    onMove = true;
                }
            }

        }

        /// <summary>
        /// With cellSize 100, the window rolls forward past 840 and back under 360. Horizontal
        /// grids test absolute x and vertical grids test y. After each roll, the panel moves by
        /// addingAmount cells against the roll.
        /// </summary>
        public void UpdateList()
        {
            if (gridToUse != null && !onMove && matcher.Count == MAX_COUNT)
            {
                if (gridToUse.arrangement == UIGrid.Arrangement.Horizontal)
                {
                    if (Math.Abs(listItemAdd.ListPanel.transform.localPosition.x) > cellSize * BigLimit && endList != MAX_SIZE)
                    {
                        AddItemToEnd();
                        gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(cellSize * addingAmount, 0, 0));
                    }
                    else if (Math.Abs(listItemAdd.ListPanel.transform.localPosition.x) < cellSize * SmallLimit && startList > 0)
                    {
                        AddItemToStart();
                        gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(-cellSize * addingAmount, 0, 0));
                    }
                }
                else
                {
                    if (listItemAdd.ListPanel.transform.localPosition.y > cellSize * BigLimit && endList != MAX_SIZE)
                    {
                        AddItemToEnd();
                        gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(0, -cellSize * addingAmount, 0));
                    }
                    else if (listItemAdd.ListPanel.transform.localPosition.y < cellSize * SmallLimit && startList > 0)
                    {
                        AddItemToStart();
                        gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(0, cellSize * addingAmount, 0));
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads the end point before raising SetItemInfosStart, then rolls the window toward the
        /// start and raises AfterList.
        /// </summary>
        public void AddItemToStart()
        {
            int endpoint = listItemAdd.EndPoint;
            if (SetItemInfosStart != null)
            {
                SetItemInfosStart();
            }
            ListItemToStart(precount,endpoint);
            
            if (AfterList != null)
            {
                AfterList();
            }
        }

        public void ListItemToStart(int pre , int endpoint)
        {
            // Each step recycles the cell at offset endpoint to offset 0 and raises every other
            // offset by one. For example, offsets 0 to 11 with endpoint 11 become 1 to 11 followed
            // by 0.
            for (int i = 0; i < addingAmount + pre; i++)
            {
                int ViewCell = -1;
                for (int j = 0; j < matcher.Count; j++)
                {
                    if (matcher[j] == endpoint)
                    {
                        listItemAdd.ClearAt(j);
                        ViewCell = j;
                    }
                    else
                    {
                        matcher[j]++;
                    }
                }

                if (ViewCell != -1)
                {
                    matcher.RemoveAt(ViewCell);
                    matcher.Add(0);
                }
            }

            // startList is clamped at 0. For example, startList 1 and endList 13 with one step
            // give startList 0 and endList 12.
            startList = (0 > startList - addingAmount - pre ? 0 : startList - addingAmount - pre);
            if (endList - startList >= MAX_COUNT)
            {
                endList = endList - addingAmount - pre;
            }
            else if (endList - startList > MAX_COUNT)
            {
                endList = startList + MAX_COUNT;
            }

			gridToUse.Reposition(gridToUse.SortBySorter);
        }


        public void AddItemToEnd()
        {
            int endpoint = listItemAdd.EndPoint;

            if (SetItemInfosEnd != null)
            {
                SetItemInfosEnd();
            }
            ListItemToEnd(precount,endpoint);

            if (AfterList != null)
            {
                AfterList();
            }
        }

        public void ListItemToEnd(int pre , int endpoint)
        {
            // Each step recycles the cell at offset 0 to offset endpoint and lowers the rest by
            // one. With offsets 0 to 11 and endpoint 11, the values read 0 to 11 again, but the
            // cell that held 0 is now last.
            for (int i = 0; i < addingAmount + pre; i++)
            {
                int ViewCell = -1;
                for (int j = matcher.Count - 1; j >= 0; j--)
                {
                    if (matcher[j] == 0)
                    {
                        listItemAdd.ClearAt(j);
                        ViewCell = j;
                    }
                    else
                    {
                        matcher[j]--;
                    }
                }

                if (ViewCell != -1)
                {
                    matcher.RemoveAt(ViewCell);
                    matcher.Add(endpoint);
                }
            }

            if (startList > endList - MAX_COUNT)
            {
                startList = endList - MAX_COUNT;
            }
            else
            {
                startList = startList + addingAmount + pre;
            }

            // endList grows by the step count but never past MAX_SIZE. For example, startList 0,
            // endList 12, MAX_SIZE 30 and one step give startList 1 and endList 13.
            endList = (MAX_SIZE > addingAmount + endList + pre ? endList + addingAmount + pre : MAX_SIZE);

			gridToUse.Reposition(gridToUse.SortBySorter);
        }

        /// <summary>
        /// Logs two rows, child indexes and then their window offsets.
        /// </summary>
        public void ShowMatcher()
        {
            string log = string.Empty;
            for (int i = 0; i < matcher.Count; i++)
            {
                log += i + " ";
            }
            log += "\n";
            for (int i = 0; i < matcher.Count; i++)
            {
                log += matcher[i] + " ";
            }
            Debug.Log(log);
        }
        #endregion
		
	}
}
