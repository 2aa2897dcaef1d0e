/*
 * The dialog that tells the player what the anti-addiction service decided: the message of the
 * notified policy (MessageTemplate "antiaddiction:<policy>"), closed by its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealNameDialog : MonoBehaviour
{
	public static void AntiAddictionNotified(YHApplication.AntiAddictionResultModel model)
	{
		var dialog = YHUtils.Instantiate("UI/Prefabs/RealNameDialog").AddComponent<RealNameDialog>();
		DontDestroyOnLoad(dialog.gameObject);
		YHUtils.FindComponent<Text>(dialog.gameObject, "Message").text = MessageTemplate.Tem("antiaddiction", model.antiAddictionPolicy).text.text;
		YHUtils.FindComponent<Button>(dialog.gameObject, "OKButton").onClick.AddListener(delegate { Destroy(dialog.gameObject); });
	}
}
