/*
 * The panel that offers one shop item: its name, icon, attribute bar and description, with a
 * button that plays a rewarded ad for it and a close button. Each watched ad counts on the item;
 * ShopManager gets the item once enough ads are watched.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ItemChangePanel : MonoBehaviour
{
	private ShopData mShopData;
	private System.Action mCloseCallback;

	public static T Create<T>(Transform parent, System.Action closeCallback) where T : ItemChangePanel
	{
		var panel = YHUtils.Instantiate("UI/Prefabs/ItemChangePanel", parent).AddComponent<T>();
		panel.mCloseCallback = closeCallback;
		YHUtils.FindComponent<Button>(panel.gameObject, "AdsButton").onClick.AddListener(panel.OnAdsClick);
		YHUtils.FindComponent<Button>(panel.gameObject, "CloseButton").onClick.AddListener(panel.Close);
		return panel;
	}

	public ShopData shopData
	{
		get { return mShopData; }
		set
		{
			mShopData = value;
			Refresh();
		}
	}

	public abstract GameManager.eAdsTag adsTag { get; }
	public abstract string attributeNameKey { get; }
	public abstract float attributeMaxValue { get; }
	public abstract float attributeValue { get; }
	public abstract string descriptionKey { get; }
	public abstract string displayIcon { get; }

	void Refresh()
	{
		YHUtils.FindComponent<Text>(gameObject, "Name").text = mShopData.name;
		YHUtils.FindComponent<Image>(gameObject, "Icon").sprite = Resources.Load<Sprite>(displayIcon);
		YHUtils.FindComponent<Text>(gameObject, "AttributeName").text = GameManager.GetText(attributeNameKey);
		YHUtils.FindComponent<Image>(gameObject, "AttributeValue").fillAmount = attributeValue / attributeMaxValue;
		YHUtils.FindComponent<Text>(gameObject, "Description").text = GameManager.GetText(descriptionKey);
		YHUtils.FindComponent<Text>(gameObject, "AdsTimes").text = string.Format("{0}/{1}", mShopData.watchAdsTimes, mShopData.getAdsTimes);
	}

	void OnAdsClick()
	{
		GameApplication.Instance.ShowRewardedAds(adsTag.ToString(), delegate (bool watched)
		{
			if (watched) {
				mShopData.WatchAds();
				if (mShopData.getted) {
					Close();
				} else {
					Refresh();
				}
			}
		});
	}

	void Close()
	{
		Destroy(gameObject);
		if (mCloseCallback != null) {
			mCloseCallback();
		}
	}
}
