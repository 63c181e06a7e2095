/*
 * Cycles the shared material's main-texture offset through offsets every interval seconds,
 * changing every renderer that shares that material.
 */
using UnityEngine;
using System.Collections;

public class TextureOffsetSwitcher : MonoBehaviour
{
	public Vector2[] offsets;
	public float interval = 0.2f;
	public Renderer renderer;

	private int _index;

	void Start()
	{
		StartCoroutine(switchOffset());
	}

	private IEnumerator switchOffset()
	{
		while(true)
		{
			// The index is incremented before use, so offsets[1] shows first when there are two or
			// more.
			++_index;
			if(_index == offsets.Length)
				_index = 0;

			renderer.sharedMaterial.SetTextureOffset("_MainTex", offsets[_index]);

			yield return new WaitForSeconds(interval);
		}
	}
}
