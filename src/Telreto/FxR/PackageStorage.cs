/*
 * Loads the pack-package table from packageItem.json and tracks a bought flag for each package.
 * The flags persist between sessions as a string of "Y"/"N" characters under the preference key
 * "PackageBuyCheckNew". Init decodes the table and then calls setPackBuyCheck, which builds the
 * in-memory flag list. saveBuyPack changes one flag and writes the whole string back, while
 * buyPackCheck, buyFirstPackCheck, IsAllSoldOut and GetPackageIdx read the list. The remaining
 * getters find a package either by index, under the key "package" + idx, or by its direct-payment
 * code, and read fields from the package's product entry "1".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
    public class PackageStorage : StorageBase
    {
        /// <summary>
        /// Decoded table whose values map "1", "2" and so on to product entries; null when the
        /// decoded text is not a Hashtable.
        /// </summary>
        Hashtable packageData;
        /// <summary>
        /// One "Y" or "N" string per package; position i matches character i of the saved string.
        /// </summary>
        ArrayList packBuyCheck = new ArrayList();

        public override void Init ()
        {
            base.Init ();
            
            string path = "packageItem.json";
            packageData = MiniJSON.jsonDecode(ResourceManager.Instance.LoadDataTextResource(path)) as Hashtable;

            // Must run after packageData is set, because the number of flags depends on the
            // table's count.
            setPackBuyCheck();
        }

        public void OnDestroy()
        {
        }

        void Update()
        {
        }

        public void setPackBuyCheck()
        {
            packBuyCheck.Clear();
            int size;

            // With no table the flag list stays empty.
            if(packageData == null)
                return;

            // A missing key, or the literal text "null", counts as no saved state: every package
            // starts as "N" and that string is stored at once, so 4 packages give "NNNN".
            if(FxRPlayerPrefs.HasKey("PackageBuyCheckNew") == false || FxRPlayerPrefs.GetString("PackageBuyCheckNew").Equals("null"))
            {
                string emptyCheck = string.Empty;
                
                for(size = 0 ; size < packageData.Count; size ++)
                {
                    emptyCheck += "N";
                    packBuyCheck.Add("N");
                }
                FxRPlayerPrefs.SetString("PackageBuyCheckNew", emptyCheck);

                return;
            }
            
            string pack = FxRPlayerPrefs.GetString("PackageBuyCheckNew");
            
            // A saved string is read as is; if the table grew since it was saved, the list is
            // padded with "N" up to packageData.Count.
            for(size = 0 ; size < pack.Length; size ++)
            {
                // A saved string longer than the table is loaded in full, so the list can then
                // hold more entries than packageData.Count.
                packBuyCheck.Add(pack.Substring(size,1));
            }
            for(; size < packageData.Count; size ++)
            {
                packBuyCheck.Add("N");
            }
        }

        /// <summary>
        /// idx must be a valid position in the flag list. The string is rebuilt from only the first
        /// packageData.Count flags, so flags N,Y,N with position 2 set to true are saved as "NYY".
        /// </summary>
        public void saveBuyPack(int idx, bool buyed)
        {
            string pack = string.Empty;
            packBuyCheck[idx] = buyed ? "Y" : "N";
            
            for(int size = 0 ; size < packageData.Count; size ++)
            {
                pack += packBuyCheck[size];
            }

            FxRPlayerPrefs.SetString("PackageBuyCheckNew", pack);
        }
        
        /// <summary>
        /// Any flag other than "N" counts as bought.
        /// </summary>
        public bool buyPackCheck(int idx)
        {
            if(packBuyCheck[idx].Equals("N"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first unbought position, counted from 0; when every pack is bought it also
        /// returns 0, so that value alone doesn't separate the two cases.
        /// </summary>
        public int buyFirstPackCheck()
        {
            for(int i = 0; i < packBuyCheck.Count; i++)
            {
                if(packBuyCheck[i].Equals("N"))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Also true when the list is empty, as it is when no table was loaded.
        /// </summary>
        public bool IsAllSoldOut()
        {
            for(int i = 0; i < packBuyCheck.Count; i++)
            {
                if(packBuyCheck[i].Equals("N"))
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary> 전체 팩패키지 개수</summary>
        /// <returns>The count.</returns>
        public int packCount()
        {
            return packageData.Count;        
        }

        /// <summary> 팩패키지 원하는 인덱스의 숫자 얻기 0이면 다팔린것</summary>
        /// <returns>The package index.</returns>
        public int GetPackageIdx()
        {
            // Unlike buyFirstPackCheck the result counts from 1: flags Y,Y,N give 3, and 0 is left
            // to mean none remain.
            for(int i = 0; i < packBuyCheck.Count; i++)
            {
                if(packBuyCheck[i].Equals("N"))
                {
                    return i + 1;
                }
            }
            
            return 0;
        }

        /// <summary> 팩패키지 테이블에서 원하는 인덱스의 팩패키지 아이템 정보 얻기</summary>
        /// <returns>The package table item code.</returns>
        /// <param name="idx">인덱스 번호</param>
        public Hashtable GetPackageProduct(int idx)
        {
            Hashtable  packageItem  = null;
            // With no table every lookup yields null, which the getters below turn into their
            // fallback values.
            if(packageData != null)
                packageItem = packageData["package" + idx] as Hashtable; 
            
            return packageItem;
        }
        
        /// <summary> 팩패키지 테이블에서 원하는 인덱스의 가격 얻기</summary>
        /// <returns>The package table item Price Cash.</returns>
        /// <param name="idx">인덱스 번호</param>
        public string GetPackagePriceCash(int idx)
        {
            Hashtable packageItem = GetPackageProduct(idx);
            if(packageItem != null)            
                return (packageItem["1"] as Hashtable)["PriceCash"].ToString(); 

            return "0.00";
        }

        /// <summary> 팩패키지 테이블에서 원하는 인덱스의 다이렉트 결제 정보 얻기</summary>
        /// <returns>The package table item Direct Payment code.</returns>
        /// <param name="idx">인덱스 번호</param>
        public string GetPackageDirectPaymentCode(int idx)
        {
            Hashtable packageItem = GetPackageProduct(idx);

            if(packageItem != null)
            {
                // The current store name chooses which direct-payment field is read; any other
                // store uses the plain "directPayment" field.
                if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinamobilemm"))
                {
                    return (packageItem["1"] as Hashtable)["directPaymentMobileMM"].ToString();
                }
                else if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinatelecomofficial"))
                {
                    return (packageItem["1"] as Hashtable)["directPaymentTelecom"].ToString();
                }
                else if(ModelManager.Instance.ShopStorage.currentStoreName.Equals("chinaunicomofficial"))
                {
                    return (packageItem["1"] as Hashtable)["directPaymentUnicom"].ToString();
                }
                else
                {
                    return (packageItem["1"] as Hashtable)["directPayment"].ToString();
                }
            }            

            return "001";

        }

        /// <summary>
        /// 팩패키지 테이블의 다이렉트 결제 코드 목록 얻기
        /// </summary>
        /// <returns>The package table item Direct Payment code.</returns>
        public string[] GetPackageDirectPaymentCodeList()
        {
            List<string> returnVal = new List<string>();
            // Always reads the plain "directPayment" field, whatever the current store, and logs
            // each code.
            foreach(Hashtable val in packageData.Values)
            {
                string purchaseKey = (val["1"] as Hashtable)["directPayment"].ToString();
                if(purchaseKey != null)
                    returnVal.Add(purchaseKey);
                Debug.Log(purchaseKey);
            }

            return returnVal.ToArray();
        }

        /// <summary>
        /// 원하는 다이렉트 결제 코드의 팩키지 얻기
        /// </summary>
        /// <returns>팩패키지 Hashtable</returns>
        public Hashtable GetPackageForDirectPayment(string vDirectPayment)
        {
            Hashtable returnVal = null;
            // Matches only the plain "directPayment" field and returns the first hit in the
            // Hashtable's enumeration order, which is unspecified; null when nothing matches.
            foreach(Hashtable val in packageData.Values)
            {
                string purchaseKey = (val["1"] as Hashtable)["directPayment"].ToString();
                if(purchaseKey.Equals(vDirectPayment))
                {
                    returnVal = val;
                    break;
                }
            }
            return returnVal;
        }
        
        /// <summary> 팩패키지 테이블에서 원하는 인덱스의 크리스탈 가격 얻기</summary>
        /// <returns>The package table item PriceCrystal.</returns>
        /// <param name="idx">인덱스 번호</param>
        public int GetPackagePricePriceCrystal(int idx)
        {
            Hashtable  packageItem = GetPackageProduct(idx);

            if(packageItem != null)            
                return int.Parse((packageItem["1"] as Hashtable)["PriceCrystal"].ToString());

            return (-1);
        }
        
        public string GetPackageItemName(int idx)
        {
            Hashtable  packageItem = GetPackageProduct(idx);

            if(packageItem != null)            
                return (packageItem["1"] as Hashtable)["item_name"].ToString();
            
            return "001";
        }

        // 팩 구매시 보상을 받을 수 있는 공간이 있는지 체크한다.
        public int rewardInvenCheckForDirectPayment(string directPayment)
        {   


            // Same counting and result codes as rewardInvenCheck, but the package is found by its
            // plain direct-payment code instead of its index.
            Hashtable  packageItem = GetPackageForDirectPayment(directPayment);
            int weaponCnt = 0, actorCnt = 0;

            // Product entries are keyed "1" to Count, so the loop visits each product; CHARACTER
            // adds to actorCnt, WEAPON to weaponCnt, and other types count toward neither.
            for(int i =0; i < packageItem.Count; i++)
            {
                Hashtable productIndex = packageItem[(i+1).ToString()] as Hashtable;

                int type = int.Parse(productIndex["ProductType"].ToString());

                if(type == (int)PurchaseProductType.CHARACTER)
                    actorCnt ++;
                
                if(type == (int)PurchaseProductType.WEAPON)
                    weaponCnt ++;
            }

            // Characters are checked first and give 1, then weapons give 2, otherwise 0. For
            // example, 48 actors, MaxActor 50 and a pack with 3 characters give 51 > 50, so the
            // result is 1.
            if(actorCnt != 0 && ModelManager.Instance.InventoryStorage.Actors.Count + actorCnt > ModelManager.Instance.InventoryStorage.MaxActor)
                return 1;
            if(weaponCnt != 0 && ModelManager.Instance.InventoryStorage.Weapons.Count + weaponCnt > ModelManager.Instance.InventoryStorage.MaxWeapon)
                return 2;
            
            return 0;
        }
        
        /// <summary> 팩 구매시 보상을 받을 수 있는 공간이 있는지 체크</summary>
        /// <param name="idx">인덱스 번호</param>
        public int rewardInvenCheck(int idx)
        {
            Hashtable  packageItem = GetPackageProduct(idx);
            int weaponCnt = 0, actorCnt = 0;

            // Each key from "1" to Count must exist and hold a ProductType that parses as an int.
            for(int i =0; i < packageItem.Count; i++)
            {
                Hashtable productIndex = packageItem[(i+1).ToString()] as Hashtable;
                
                int type = int.Parse(productIndex["ProductType"].ToString());

                if(type == (int)PurchaseProductType.CHARACTER)
                    actorCnt ++;
                
                if(type == (int)PurchaseProductType.WEAPON)
                    weaponCnt ++;
            }

            // A count of zero skips its check, so a pack with no characters passes even when the
            // character inventory is already over its limit.
            if(actorCnt != 0 && ModelManager.Instance.InventoryStorage.Actors.Count + actorCnt > ModelManager.Instance.InventoryStorage.MaxActor)
                return 1;
            if(weaponCnt != 0 && ModelManager.Instance.InventoryStorage.Weapons.Count + weaponCnt > ModelManager.Instance.InventoryStorage.MaxWeapon)
                return 2;
            
            return 0;
        }        
    }
}
