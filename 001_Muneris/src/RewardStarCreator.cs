using UnityEngine;

/// <summary>
/// Spawns the experience star. The star of a finished product progress also pays that progress'
/// experience, through ProductProgressCompleteRewardStar.OnExperienceRewardStarInited.
/// </summary>
public class RewardStarCreator {
	
	public static string RewardStarPath = "prefabs/visual/rewardStar";
	
	public static GameObject CreateRewardStar(Vector3 pos){
		return (GameObject)Object.Instantiate(Resources.Load(RewardStarPath), pos, Quaternion.identity);
	}
	
	public static void CreateRewardStar(Vector3 pos, ProductLifeCycle plc){
		CreateRewardStar(pos).GetComponent<ProductProgressCompleteRewardStar>().init(plc);
	}
}
