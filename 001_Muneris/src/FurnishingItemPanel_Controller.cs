/*
 * Turns buttons in the btn array on or off by index. A button that is off loses its collider, and
 * is then either hidden or left visible at 30% alpha.
 */
using UnityEngine;

public class FurnishingItemPanel_Controller : MonoBehaviour {
	public GameObject[] btn;
	public void switchBtn(int index,bool isOn,bool hideBtnIfOff){
            // The collider is switched first, so an off button stops taking touches whether it is
            // then hidden or only dimmed.
            btn[index].collider.enabled = isOn;
            float _alpha = 1.0f;
            if (!isOn){
                if (hideBtnIfOff){
                    btn[index].SetActiveRecursively(false);
                    return;
                }else{
                    _alpha = 0.3f;
                }  
            }
            btn[index].SetActiveRecursively(true);
            
            Material m = btn[index].renderer.material;
            m.color = new Color(m.color.r, m.color.g, m.color.b, _alpha);

	}
    /// <summary>
    /// This two-argument form never hides a button; a button that is off stays visible but dimmed.
    /// </summary>
    public void switchBtn(int index, bool isOn){
        switchBtn(index, isOn, false);
    }
}
