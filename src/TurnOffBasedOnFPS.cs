using UnityEngine;

using Telreto.FxR;

/// <summary>
/// 퍼포먼스매니저의 레벨을 받아서 이하의 레벨이면 스스로를 난활성화 합니다.
/// </summary>
public class TurnOffBasedOnFPS : MonoBehaviour
{
    /// <summary>
    /// 퍼포먼스 매니저의 포먼스 레벨과 비교합니다.
    /// </summary>
    [SerializeField]
    private int priority = 0;

    public void Start()
    {
        // With no performance manager the object is left as it is.
        if (PerformanceManager.Instance == null)
        {
            return;
        }

        // Runs in Start and in every Update, so the object is turned off as soon as the level
        // drops below its priority.
        if (PerformanceManager.Instance.CheckAvail(priority) == false)
        {
            gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        if (PerformanceManager.Instance == null)
        {
            return;
        }

        if (PerformanceManager.Instance.CheckAvail(priority) == false)
        {
            gameObject.SetActive(false);
        }
    }
}
