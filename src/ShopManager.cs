/*
 * Lazily built singleton that holds every motorcycle and weapon from config, both in list order
 * and by template key. It restores each saved selection and falls back to the first entry when the
 * saved one is not owned. It grants ad-unlocked items when the shared ad count reaches their
 * threshold. It also suggests items: the first affordable gem item, the next unowned unlocked item
 * after the selection, or a random one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopManager
{
	static ShopManager sInstance;
	public static ShopManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				// The constructor stores itself in sInstance, so the getter can return it after
				// calling new.
				new ShopManager();
			}

			return sInstance;
		}
	}

	ShopManager()
	{
		sInstance = this;

		//save motor
		var motorsData = GameManager.config.Shop_MotorcycleList;
		motorcycles = new List<ShopDataMotorcycle>();
		motorcycleDic = new Dictionary<string, ShopDataMotorcycle>();

		for (int i = 0, count = motorsData.Count; i < count; i++)
		{
			var md = new ShopDataMotorcycle(motorsData[i], i);
			md.onWatchAds += OnWatchMotorAds;
			motorcycles.Add(md);
			// Duplicate template keys make Dictionary.Add throw.
			motorcycleDic.Add(md.template.key, md);
		}

		mSelectedMotorcycle = motorcycles[PlayerPrefs.GetInt("selected_motorcycle_index", 0)];

		// An unowned saved choice is replaced by the first entry, and index 0 is then written back
		// through the setter.
		if (mSelectedMotorcycle == null || !mSelectedMotorcycle.getted)
		{
			selectedMotorcycle = motorcycles[0];
		}

		//save weapon
		var weaponsData = GameManager.config.Shop_WeaponList;
		weapons = new List<ShopDataWeapon>();
		weaponDic = new Dictionary<string, ShopDataWeapon>();

		for (int i = 0, count = weaponsData.Count; i < count; i++)
		{
			var wd = new ShopDataWeapon(weaponsData[i], i);
			wd.onWatchAds += OnWatchWeaponAds;
			weapons.Add(wd);
			weaponDic.Add(wd.template.key, wd);
		}

		mSelectedWeapon = weapons[PlayerPrefs.GetInt("selected_weapon_index", 0)];

		if (mSelectedWeapon == null || !mSelectedWeapon.getted)
		{
			selectedWeapon = weapons[0];
		}
	}

	void OnWatchWeaponAds()
	{
		foreach (var weapon in weapons)
		{
			// Because the count is shared, one watch can grant several weapons: with a count of 3,
			// weapons needing 2 and 3 are both granted. Weapons with getAdsTimes 0 are skipped.
			if (!weapon.getted && weapon.getAdsTimes > 0 && weapon.watchAdsTimes >= weapon.getAdsTimes)
			{
				weapon.Get("ad");
			}
		}
	}

	void OnWatchMotorAds()
	{
		foreach (var motor in motorcycles)
		{
			if (!motor.getted && motor.getAdsTimes > 0 && motor.watchAdsTimes >= motor.getAdsTimes)
			{
				motor.Get("ad");
			}
		}
	}

	//====================================================================================MOTOR

	public List<ShopDataMotorcycle> motorcycles { get; private set; }
	public Dictionary<string, ShopDataMotorcycle> motorcycleDic { get; private set; }

	ShopDataMotorcycle mSelectedMotorcycle;
	public ShopDataMotorcycle selectedMotorcycle
	{
		get
		{
			return mSelectedMotorcycle;
		}

		set
		{
			mSelectedMotorcycle = value;
			// Only the index is stored, and the constructor maps it back through the list on the
			// next run.
			PlayerPrefs.SetInt("selected_motorcycle_index", value.index);
			PlayerPrefs.Save();
		}
	}

	public ShopDataMotorcycle purchasableMotorcycle
	{
		get
		{
			//放在前面的优先级高
			ShopDataMotorcycle result = null;

			foreach (var motor in motorcycles)
			{
				// Walks the list in order and stops at the first item that is unowned, unlocked,
				// sold for gems and affordable with the current gems; the result is null if there
				// is none.
				if (!motor.getted && motor.unlock && motor.getGemPrice > 0 && motor.getGemPrice <= GameManager.gem)
				{
					result = motor;
					break;
				}
			}

			return result;
		}
	}

	public ShopDataMotorcycle trialMotor
	{
		get
		{
			List<ShopDataMotorcycle> canChoseMotors = new List<ShopDataMotorcycle>();

			// Only entries after the selected one are candidates, and one of them is picked
			// uniformly at random; the result is null when none remain.
			for (int i = selectedMotorcycle.index + 1, count = motorcycles.Count; i < count; i++)
			{
				if (!motorcycles[i].getted && motorcycles[i].unlock)
				{
					canChoseMotors.Add(motorcycles[i]);
				}
			}

			if (canChoseMotors.Count <= 0)
			{
				return null;
			}

			return canChoseMotors[Random.Range(0, canChoseMotors.Count)];
		}
	}

	public ShopDataMotorcycle recommendMotor
	{
		get
		{
			for (int i = selectedMotorcycle.index + 1, count = motorcycles.Count; i < count; i++)
			{
				if (!motorcycles[i].getted && motorcycles[i].unlock)
				{
					// Deterministic counterpart of trialMotor that returns the first such entry.
					return motorcycles[i];
				}
			}

			return null;
		}
	}

	//====================================================================================WEAPON

	public List<ShopDataWeapon> weapons { get; private set; }
	public Dictionary<string, ShopDataWeapon> weaponDic { get; private set; }

	ShopDataWeapon mSelectedWeapon;
	public ShopDataWeapon selectedWeapon
	{
		get
		{
			return mSelectedWeapon;
		}

		set
		{
			mSelectedWeapon = value;
			PlayerPrefs.SetInt("selected_weapon_index", value.index);
			PlayerPrefs.Save();
		}
	}

	public ShopDataWeapon purchasableWeapon
	{
		get
		{
			//放在前面的优先级高
			ShopDataWeapon result = null;

			foreach (var weapon in weapons)
			{
				if (!weapon.getted && weapon.unlock && weapon.getGemPrice > 0 && weapon.getGemPrice <= GameManager.gem)
				{
					result = weapon;
					break;
				}
			}

			return result;
		}
	}

	public ShopDataWeapon trialWeapon
	{
		get
		{
			//优先提示config里指定的武器
			int index = trialWeaponIndex;

			// An index past the end of the config list skips this step; the index is read here but
			// not advanced.
			if (index < GameManager.config.TrialWeaponList.Count)
			{
				// The config entry is resolved by key, so it must name a weapon present in the
				// shop list.
				var weapon = weaponDic[GameManager.config.TrialWeaponList[index].key];

				if (!weapon.getted && weapon.unlock)
				{
					return weapon;
				}
			}

			List<ShopDataWeapon> canChoseWeapons = new List<ShopDataWeapon>();

			//提示比当前已选择武器的在bag中的index更靠后且unlock但没有选中的武器 
			for (int i = selectedWeapon.index + 1, count = weapons.Count; i < count; i++)
			{
				if (!weapons[i].getted && weapons[i].unlock)
				{
					canChoseWeapons.Add(weapons[i]);
				}
			}

			if (canChoseWeapons.Count <= 0)
			{
				return null;
			}

			// Random.Range with int bounds excludes the maximum, so any candidate can be picked.
			return canChoseWeapons[Random.Range(0, canChoseWeapons.Count)];
		}
	}

	public int trialWeaponIndex
	{
		get
		{
			return PlayerPrefs.GetInt("__trialWeaponIndex__", 0);
		}

		set
		{
			PlayerPrefs.SetInt("__trialWeaponIndex__", value);
			PlayerPrefs.Save();
		}
	}

	public ShopDataWeapon recommendWeapon
	{
		get
		{
			//提示比当前已选择武器的在bag中的index更靠后且unlock但没有选中的武器 
			for (int i = selectedWeapon.index + 1, count = weapons.Count; i < count; i++)
			{
				if (!weapons[i].getted && weapons[i].unlock)
				{
					return weapons[i];
				}
			}

			return null;
		}
	}
}
