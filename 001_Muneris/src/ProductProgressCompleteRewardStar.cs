using UnityEngine;
using System;

/// <summary>
/// The star that rises from a dish and vanishes. Initing it with the dish's life cycle raises
/// OnExperienceRewardStarInited at once, while the life cycle is still in the state just
/// completed.
/// </summary>
public class ProductProgressCompleteRewardStar : MonoBehaviour {
	
	public static event Action<ProductLifeCycle> OnExperienceRewardStarInited;
	
	public float riseHeight = 1.5f;
	public float riseTime = 1f;
	
	void Start(){
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.position.y + riseHeight
														,"time", riseTime
														,"oncomplete", "onRiseComplete"));
	}
	
	public void init(ProductLifeCycle plc){
		if(OnExperienceRewardStarInited != null)
			OnExperienceRewardStarInited(plc);
	}
	
	void onRiseComplete(){
		Destroy(gameObject);
	}
}
