/*
 * Shrinks the BoxCollider to downSize on Awake when useScaledDownColliderAtWake is set, and
 * restores its size once the store's initial path check completes.
 */
using UnityEngine;

public class PathColliderAdapter : MonoBehaviour 
{
	private Vector3 _originalSize;

	public bool useScaledDownColliderAtWake = true;
	public Vector3 downSize = new Vector3(0.1f, 1, 0.1f);

	void Awake()
	{
		_originalSize = ((BoxCollider)collider).size;

		Store.InitialPathCheckCompleted += storePathCheckCompleted;
		if(useScaledDownColliderAtWake)
			scaleDown();
	}

	private void storePathCheckCompleted ()
	{
		backToNormalScale();
	}

	public void scaleDown()
	{
		((BoxCollider)collider).size = downSize;
	}

	public void backToNormalScale()
	{
		((BoxCollider)collider).size = new Vector3(_originalSize.x >=1?0.9f:_originalSize.x, _originalSize.y, _originalSize.z>=1?0.9f:_originalSize.z);
	}

	void OnDestroy()
	{
		Store.InitialPathCheckCompleted -= storePathCheckCompleted;
	}
}
