/*
 * Fills one quest bar: a wrapped description, a steps counter, and four reward slots for coins,
 * pCoins, exp and item. A slot shows its text, its icon and the enabled background only when the
 * quest has that reward type; otherwise it hides them and shows the disabled background. The item
 * slot also loads the item's thumbnail from Resources, looking up the first item reward's
 * additionalInfo in GameData.ItemGenericDataIDMaps.
 */
using UnityEngine;

public class QuestViewController : MonoBehaviour
{
	public TextMesh descText;
	public TextMesh progressingText;
	
	public TextMesh coinText;
	public TextMesh pcoinText;
	public TextMesh expText;
	public TextMesh giftText;
	
	public GameObject coinIcon;
	public GameObject pcoinIcon;
	public GameObject expIcon;
	public GameObject giftIcon;
	
	public Renderer coinBgRen;
	public Renderer pcoinBgRen;
	public Renderer expBgRen;
	public Renderer giftBgRen;
	public Renderer giftIconRen;
	
	public Texture enableBg;
	public Texture disableBg;
	
	public void updateQuestInfo(Quest q)
	{
		updateQuestInfo(q, false);
	}
	
	public void updateQuestInfo(Quest q, bool isCompleteQuest)
	{
		// A null quest leaves every field as it was, as happens for empty dialog slots.
		if(q == null)
		{
			return;
		}
		
		// The description is wrapped by TextUtils.WordWrap with a width argument of 20.
		descText.text = TextUtils.WordWrap(q.desc, 20);
		
		// The completion view shows total/total, e.g. 5/5, because the stored steps may already be
		// reset to 0.
		if(isCompleteQuest)
			progressingText.text = q.totalSteps.ToString() + "/" + q.totalSteps.ToString();
		else
			progressingText.text = q.numCompletedSteps.ToString() + "/" + q.totalSteps.ToString();		
		
		
		updateCoinsInfo(q);
		updatePCoinsInfo(q);
		updateExpInfo(q);
		updateItemInfo(q);
	}
	
	void updateCoinsInfo(Quest q)
	{
		if(q.containsRewardType("coins"))
		{
			// The float amount is truncated by the int cast, so 12.7 shows as +12. The same holds
			// in the other three slots.
			coinText.text = "+" + ((int)q.getRewardAmount("coins")).ToString();			
		}
		
		coinIcon.SetActiveRecursively(q.containsRewardType("coins"));
		coinText.gameObject.SetActiveRecursively(q.containsRewardType("coins"));
		
		coinBgRen.material.mainTexture = q.containsRewardType("coins") ? enableBg : disableBg;
	}
	
	void updatePCoinsInfo(Quest q)
	{
		if(q.containsRewardType("pCoins"))
		{
			pcoinText.text = "+" + ((int)q.getRewardAmount("pCoins")).ToString();			
		}
		
		pcoinIcon.SetActiveRecursively(q.containsRewardType("pCoins"));
		pcoinText.gameObject.SetActiveRecursively(q.containsRewardType("pCoins"));
		
		pcoinBgRen.material.mainTexture = q.containsRewardType("pCoins") ? enableBg : disableBg;
	}
	
	void updateExpInfo(Quest q)
	{
		if(q.containsRewardType("exp"))
		{
			expText.text = "+" + ((int)q.getRewardAmount("exp")).ToString();			
		}
		
		expIcon.SetActiveRecursively(q.containsRewardType("exp"));
		expText.gameObject.SetActiveRecursively(q.containsRewardType("exp"));
		
		expBgRen.material.mainTexture = q.containsRewardType("exp") ? enableBg : disableBg;
	}
	
	void updateItemInfo(Quest q)
	{		
		if(q.containsRewardType("item"))
		{
			giftText.text = "+" + ((int)q.getRewardAmount("item")).ToString();			
		}
		
		giftIcon.SetActiveRecursively(q.containsRewardType("item"));
		giftText.gameObject.SetActiveRecursively(q.containsRewardType("item"));
		
		giftBgRen.material.mainTexture = q.containsRewardType("item") ? enableBg : disableBg;
		
		if(q.containsRewardType("item"))
		{
			// The key is additionalInfo of the first item reward. When no texture loads, it only
			// logs and the icon keeps its current texture.
			Texture iconTexture = (Texture)Resources.Load(GameData.ItemGenericDataIDMaps[q.getTargetReward("item").additionalInfo].thumbnailPath);
			if(iconTexture)
			{
				giftIconRen.material.mainTexture = iconTexture;
			}
			else
			{
				Debug.Log("No item texture for quest: " + q.ID);	
			}			
		}
	}
}
