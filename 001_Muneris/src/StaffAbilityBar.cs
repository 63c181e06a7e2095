using UnityEngine;

/// <summary>
/// One ability row of the staff card: a bar for the current level and, behind it, a longer bar for
/// the next level; both are scaled along x as a share of maxValue.
/// </summary>
public class StaffAbilityBar : MonoBehaviour {

	public Transform currentBar;
	public Transform nextBar;
	public TextMesh valueText;
	public int maxValue = 10;

	public int currentValue;
	public int nextValue;

	public void initBar(int current, int next){
		initBar(current, next, true);
	}

	public void initBar(int current, int next, bool showNext){
		currentValue = current;
		nextValue = next;

		setLength(currentBar, current);
		if(nextBar){
			nextBar.gameObject.SetActiveRecursively(showNext);
			setLength(nextBar, next);
		}
		if(valueText){
			valueText.text = showNext && next != current ? current + " > " + next : current.ToString();
		}
	}

	private void setLength(Transform bar, int value){
		if(bar){
			Vector3 s = bar.localScale;
			bar.localScale = new Vector3(Mathf.Clamp01((float)value / maxValue), s.y, s.z);
		}
	}
}
