/*
 * Models one buyable item. The abstract ShopData loads the item's owned flag and level from
 * PlayerPrefs, grants the item through Get (from gems, ads or a restored purchase) and raises it
 * through Upgrade, firing events and tracking calls along the way. ShopDataGenericity adds a
 * template and a per-level attribute. The motorcycle and weapon classes pick the attribute entry
 * for the current level from the template's list, whose length is the maximum level. Each of those
 * two classes keeps one ad-watch count shared by all of its items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class ShopData
{
	public event Action<ShopData, string> onGetted;		//获得时事件
	public event Action<ShopData> onUpgraded;			//升级时事件
	public event Action onWatchAds;						//看广告时事件
	public abstract ItemType type { get; }

	public abstract int watchAdsTimes { get; protected set; }	//为了达成解锁条件已观看广告次数
	public abstract int upgradeCoinCost { get; }				//升级所需金币

	//重置数据
	protected abstract void OnLevelUpdate();

	public abstract string name { get; }
	public abstract string nameMax { get; }

	public ShopData
		(
			string 		_key,					//key
			int			_index,					//index
			QualityTemplate 	_quality,				//品质
			string		_getIAP,				//通过充值获得时的priceTierProductID
			int			_getGemPrice,			//通过宝石购买时的价格
			int		 	_getAdsTimes,			//通过看广告获得时的次数
			int			_unlockLevel,			//所需解锁等级
			int			_maxLevel				//最大等级
		)
	{
		key = _key;
		// The type used here is the subclass override called from the base constructor, which
		// works because both overrides return a constant. The id prefixes every PlayerPrefs key
		// for this item, for example "motor" plus the key.
		id = type.ToString() + key;
		index = _index;
		getIAP = _getIAP;
		quality = _quality;
		unlockLevel = _unlockLevel;
		getGemPrice = _getGemPrice;
		getAdsTimes = _getAdsTimes;
		maxLevel = _maxLevel;
		// A missing saved level reads as 1, and the clamp keeps any stored value within
		// 1..maxLevel.
		level = Mathf.Clamp(PlayerPrefs.GetInt(id + "level", 1), 1, maxLevel);
		// && binds tighter than ||, so the item counts as owned when it has no gem price, no ad
		// count and an empty IAP id, or when its stored flag is 1.
		getted = getGemPrice == 0 && getAdsTimes == 0 && getIAP == string.Empty || PlayerPrefs.GetInt(id, 0) == 1;

		// Restoring a purchase grants this item when the restored product id equals getIAP.
		GameApplication.Instance.onIapRestored += OnIapRestored;
	}

	public int index { get; private set; }	//列表id

	public string id { get; private set; }	//存储id

	public string key { get; private set; }	//显示所需的id

	public QualityTemplate quality { get; private set; } //品质

	public int unlockLevel { get; private set; }		//解锁等级

	public bool unlock { get { return unlockLevel <= ThemeManager.Instance.playTimes; } }		//是否解锁

	public int getGemPrice { get; private set; }					//通过宝石购买时的价格

	public string getIAP { get; private set; }						//通过充值获得时的priceTierProductID

	public string iapPrice
	{
		get
		{
			if (getIAP == string.Empty)
			{
				return string.Empty;
			}
			return GameApplication.Instance.IapProdcutsMap[getIAP].price;
		}
	}

	void OnIapRestored(string productIdentifier, string receipt)
	{
		if (productIdentifier == getIAP)
		{
			Get("iap");
		}
	}

	public int getAdsTimes { get; private set; }					//通过看广告获得时的次数

	public void WatchAds()
	{
		// The setter used is the subclass one, which persists the count; ShopManager's handler on
		// onWatchAds then grants any item whose threshold has been reached.
		watchAdsTimes++;

		if (onWatchAds != null)
		{
			onWatchAds();
		}
	}

	public bool getted { get; private set; }

	public void Get(string method)
	{
		// The saved flag makes the constructor report the item as owned on later runs.
		PlayerPrefs.SetInt(id, 1);
		PlayerPrefs.Save();
		getted = true;

		if (onGetted != null)
		{
			onGetted(this, method);
		}

		GameManager.TrackGetEqu(type, key, quality, method);
	}

	public int level { get; private set; }							//当前等级

	public int maxLevel { get; private set; }						//最高等级

	public bool isMaxLevel { get { return level == maxLevel; } }

	public void Upgrade(string site)
	{
		// At maxLevel the call does nothing: there is no save, event or tracking.
		if (!isMaxLevel)
		{
			level++;
			PlayerPrefs.SetInt(id + "level", level);
			PlayerPrefs.Save();
			// OnLevelUpdate runs after level changes, so the attribute matches the new level
			// before onUpgraded listeners read it.
			OnLevelUpdate();

			if (onUpgraded != null) { onUpgraded(this); }

			//埋点
			var logCheckout = new Dictionary<string, object>();
			logCheckout["type"] = "upgrade";
			logCheckout["equ_id"] = key;
			logCheckout["equ_position"] = type.ToString();
			logCheckout["equ_qua"] = quality.level;
			logCheckout["equ_lev"] = level;
			logCheckout["site"] = site;
			GameManager.Track("gt_equ_growup", logCheckout);
		}
	}

	public enum ItemType
	{
		weapon,		//武器
		motor		//载具
	};
}

//==========================================================================================================================

public abstract class ShopDataGenericity<T, ATTRIBUTE_T> : ShopData
{
	/// <summary>
	/// The base constructor has already loaded level, and template must be assigned before
	/// OnLevelUpdate because the overrides index template.attributeList with it.
	/// </summary>
	public ShopDataGenericity(T template, string key, int index, QualityTemplate quality, string getIAP, int getGemPrice, int getAdsTimes, int unlockLevel, int maxLevel) : base(key, index, quality, getIAP, getGemPrice, getAdsTimes, unlockLevel, maxLevel)
	{
		this.template = template;
		OnLevelUpdate();
	}

	public ATTRIBUTE_T attribute { get; protected set; }						//属性值
	public ATTRIBUTE_T maxAttribute { get; protected set; }						//最大属性值
	public T template { get; protected set; }										//模板
}

//==========================================================================================================================

public class ShopDataMotorcycle : ShopDataGenericity<MotorcycleTemplate, MotorcycleAttributeTemplate>
{
	/// <summary>
	/// This field is static, so every motorcycle shares one ad-watch count, and each constructor
	/// reloads it from the same key.
	/// </summary>
	static int sMotorWatchAdsTimes;

	public ShopDataMotorcycle(MotorcycleTemplate template, int index) : base(template, template.key, index, template.quality, template.getIAP, template.getGemPrice, template.getAdsTimes, template.unlockLevel, template.attributeList.Count)
	{
		// maxLevel is attributeList.Count, so levels 1..Count map to indices 0..Count-1; with 5
		// entries the last one is index 4.
		maxAttribute = template.attributeList[maxLevel - 1];

		sMotorWatchAdsTimes = PlayerPrefs.GetInt("motorWatchAdsTimes", 0);
	}

	protected override void OnLevelUpdate()
	{
		// For example, level 3 reads attributeList[2].
		attribute = template.attributeList[level - 1];
	}

	public override string name
	{
		get
		{
			// Below the top level, the name shows the level text inside a smaller size tag; at the
			// top level it uses nameMax.
			return isMaxLevel ? nameMax : string.Format("{0}<size=32> ({1})</size>", template.name.text, GameManager.GetText("@2014", level));
		}
	}

	public override string nameMax
	{
		get
		{
			return string.Format("{0}<size=32> ({1})</size>", template.name.text, GameManager.GetText("@2013"));
		}
	}

	public override int upgradeCoinCost
	{
		get
		{
			return attribute.upgradeCoinCost;
		}
	}

	public override int watchAdsTimes
	{
		get
		{
			return sMotorWatchAdsTimes;
		}

		protected set
		{
			sMotorWatchAdsTimes = value;
			PlayerPrefs.SetInt("motorWatchAdsTimes", value);
			PlayerPrefs.Save();
		}
	}

	public override ShopData.ItemType type
	{
		get
		{
			return ShopData.ItemType.motor;
		}
	}
}

//==========================================================================================================================

public class ShopDataWeapon : ShopDataGenericity<WeaponTemplate, WeaponAttributeTemplate>
{
	/// <summary>
	/// This count is shared across every weapon, as with motorcycles, but under its own key.
	/// </summary>
	static int sWeaponWatchAdsTimes;

	public ShopDataWeapon(WeaponTemplate template, int index) : base(template, template.key, index, template.quality, template.getIAP, template.getGemPrice, template.getAdsTimes, template.unlockLevel, template.attributeList.Count)
	{
		maxAttribute = template.attributeList[maxLevel - 1];

		sWeaponWatchAdsTimes = PlayerPrefs.GetInt("weaponWatchAdsTimes", 0);
	}

	protected override void OnLevelUpdate()
	{
		attribute = template.attributeList[level - 1];
	}

	public override string name
	{
		get
		{
			return isMaxLevel ? nameMax : string.Format("{0}<size=32> ({1})</size>", template.name.text, GameManager.GetText("@2014", level));
		}
	}

	public override string nameMax
	{
		get
		{
			return string.Format("{0}<size=32> ({1})</size>", template.name.text, GameManager.GetText("@2013"));
		}
	}

	public override int upgradeCoinCost
	{
		get
		{
			return attribute.upgradeCoinCost;
		}
	}

	public override int watchAdsTimes
	{
		get
		{
			return sWeaponWatchAdsTimes;
		}

		protected set
		{
			sWeaponWatchAdsTimes = value;
			PlayerPrefs.SetInt("weaponWatchAdsTimes", value);
			PlayerPrefs.Save();
		}
	}

	public override ShopData.ItemType type
	{
		get
		{
			return ShopData.ItemType.weapon;
		}
	}
}
