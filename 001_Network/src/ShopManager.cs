/*
 * Keeps the shop catalogue given to Init and counts how often each item is picked, so that a
 * built-in "POPULAR" group can be listed first. Init copies the groups, builds a lookup by TypeID
 * and then restores the saved pick counts for the current account from a JSON player preference.
 * AddToPopular adds one pick, rebuilds the popular group and writes the whole list back under the
 * same per-account key. Both paths go through ValidatePopularGroup, which inserts the group at
 * index 0 once the total pick count reaches the threshold. Init must run first, since m_Classes
 * starts null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AltLinq;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/ShopManager")]
public class ShopManager : MonoBehaviour {
    /// <summary>
    /// Compared against the sum of all counters, not the number of distinct items; one item picked
    /// 10 times is enough.
    /// </summary>
    public const int MIN_ITEMS_COUNT_FOR_POPULAR_GROUP = 10;

    /// <summary>
    /// Filled in with the account ID, so each account keeps its own list.
    /// </summary>
    private const string MOST_POPULAR_STORE_ITEMS_KEY = "MOST_POPULAR_STORE_ITEMS_KEY_{0}";
    /// <summary>
    /// A fixed format with the invariant culture, so LoadPopularItems can read saved times back
    /// with ParseExact.
    /// </summary>
    private const string STORE_DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
    private const string COUNTER = "Counter";
    private const string ADD_TIME = "AddTime";
    private const string ITEM_ID = "ItemID";

    /// <summary>
    /// One tracked item with its pick count and the time of its latest pick; sorting puts the most
    /// picked first.
    /// </summary>
    private class PopularItem : IComparable {
        public int      Counter;
        public DateTime AddTime;
        public ShopItem ShopItem;

        public PopularItem(ShopItem _ShopItem) {
            ShopItem = _ShopItem;
        }

        /// <summary>
        /// Every value is stored as a string, and LoadPopularItems reads them back with string
        /// casts and int.TryParse, so these keys and formats must stay in step with it.
        /// </summary>
        public Dictionary<string, string> GetValues() {
            return new Dictionary<string, string> {
                { COUNTER,  Counter.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                { ADD_TIME, AddTime.ToString(STORE_DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture) },
                { ITEM_ID,  ShopItem.TypeID },
            };
        }

        /// <summary>
        /// Sorts by Counter descending, then by AddTime newest first; counts 5 and 3 give -1 for
        /// the 5, and with two items at 4 the later pick comes first. A non-PopularItem sorts
        /// before this one.
        /// </summary>
        public int CompareTo(object _Y) {
            PopularItem other = _Y as PopularItem;
            if (other == null) {
                return 1;
            }

            if (Counter > other.Counter) {
                return -1;
            }

            if (Counter < other.Counter) {
                return 1;
            }
            
            return DateTime.Compare(other.AddTime, AddTime);
        }
    }

    public static ShopManager instance;
    private List<ShopClass> m_Classes;
    private float m_SellCoeff;
    private Dictionary<string, ShopItem> m_Items;
    private List<PopularItem> m_PopularItems = new List<PopularItem>();
    /// <summary>
    /// Reset in Init, so a new catalogue gets a newly inserted group.
    /// </summary>
    private ShopClass m_PopularGroup;

    public List<ShopClass> Groups {
        get { return m_Classes; }
    }

    public float SellCoeff {
        get { return m_SellCoeff; }
    }

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// If a TypeID appears in several groups, the lookup keeps the one seen last.
    /// </summary>
    public void Init(ShopClass[] _Classes, float _SellCoeff) {
        m_Classes = new List<ShopClass>(_Classes);
        m_SellCoeff = _SellCoeff;
        m_PopularGroup = null;
        m_Items = new Dictionary<string, ShopItem>();
        foreach (ShopClass shopClass in _Classes) {
            foreach (ShopItem item in shopClass.Items) {
                m_Items[item.TypeID] = item;
            }
        }
        // Must follow filling m_Items, because loading resolves each saved ID through
        // GetItemByTypeID.
        LoadPopularItems();
    }

	/// <summary>
	/// Unknown IDs and property items are ignored and never saved.
	/// </summary>
	public void AddToPopular(string _ID) {
		PopularItem shopItem = m_PopularItems.FirstOrDefault(r => r.ShopItem.TypeID == _ID);
		if (shopItem == null) {
            ShopItem item = instance.GetItemByTypeID(_ID);
            if (item == null || item.IsProperty) {
                return;
            }
			shopItem = new PopularItem(item);
			m_PopularItems.Add(shopItem);
		}
		shopItem.Counter++;
		// The timestamp breaks ties between equal counts when sorting.
		shopItem.AddTime = DateTime.Now;
		
        ValidatePopularGroup();
		
		// The full list is rewritten on every call, in the order just produced by the sort.
		string json = MiniJSON.Serialize(m_PopularItems.Select(r => r.GetValues()).ToList());
		PlayerPrefsController.SetString(string.Format(MOST_POPULAR_STORE_ITEMS_KEY, Account.instance.ID), json);
        Print.Log(string.Format("PopularStoreItems -> [SaveUsedItems], Json={0}", json));
	}

    public bool PopularGroupIsAvailable() {
        int count = 0;
        foreach (PopularItem item in m_PopularItems) {
            count += item.Counter;
        }
        return count >= MIN_ITEMS_COUNT_FOR_POPULAR_GROUP;
    }

    public ShopItem GetItemByTypeID(string _ID) {
        ShopItem ret = null;
        if (m_Items != null) {
            m_Items.TryGetValue(_ID, out ret);
        }
        return ret;
    }

    public ShopClass GetClassByID(string _ID) {
        foreach (ShopClass shopClass in m_Classes) {
            if (_ID == shopClass.ID) {
                return shopClass;
            }
        }
        return null;
    }
	
	/// <summary>
	/// Starts from an empty list and drops entries that lack a key, name an unknown item, belong to
	/// a missing or hidden group, or have a zero or unparsable counter.
	/// </summary>
	private void LoadPopularItems() {
		m_PopularItems = new List<PopularItem>();
		string json = PlayerPrefsController.GetString(string.Format(MOST_POPULAR_STORE_ITEMS_KEY, Account.instance.ID), string.Empty);
        Print.Log(string.Format("[RestoreUsedItems] JSON={0}", json));
		if (string.IsNullOrEmpty(json)) {
			return;
		}

        IList items = MiniJSON.Deserialize(json) as IList;
        if (items == null) {
            return;
        }
		foreach (object item in items) {
			IDictionary keyValue = (IDictionary)item;
			if (!keyValue.Contains(ITEM_ID) || !keyValue.Contains(COUNTER) || !keyValue.Contains(ADD_TIME)) {
				continue;
			}
				
			ShopItem shopItem = GetItemByTypeID((string)keyValue[ITEM_ID]);
			if (shopItem == null) {
				continue;
			}
            ShopClass shopClass = GetClassByID(shopItem.ClassID);
            if (shopClass == null || shopClass.IsHidden) {
                continue;
            }
			
			int counter = 0;
			int.TryParse((string)keyValue[COUNTER], out counter);
			if (counter == 0) {
				continue;
			}

			DateTime dateTime = DateTime.ParseExact((string)keyValue[ADD_TIME], STORE_DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
			m_PopularItems.Add(new PopularItem(shopItem) {
					Counter = counter,
					AddTime = dateTime
			});
		}
        ValidatePopularGroup();
    }

    /// <summary>
    /// Sorting first makes the icon and item order follow the most picked item. Below the threshold
    /// nothing is changed, so a group already inserted stays as it was.
    /// </summary>
    private void ValidatePopularGroup() {
        m_PopularItems.Sort();
		if (PopularGroupIsAvailable()) {
            if (m_PopularGroup == null) {
                m_Classes.Insert(0, m_PopularGroup = new ShopClass {
                    ID = "POPULAR",
                    DefName = "SHOP_ITEM_MOST_POPULAR"                        
                });
            }
		    PopularItem item = m_PopularItems.FirstOrDefault();
		    m_PopularGroup.Icon = item != null ? item.ShopItem.Icon : null;
		    m_PopularGroup.Items = m_PopularItems.Select(r => r.ShopItem).ToArray();
        }
	}
}
