/*
 * On Awake, swaps the assigned font material's shader to shaderToUse when the two differ, and logs
 * the change.
 */
using UnityEngine;

public class FontShaderCache : MonoBehaviour
{
	[SerializeField]
	private Material fontMaterial;

	[SerializeField]
	private Shader shaderToUse;

	private void Awake ()
	{
		if(fontMaterial != null && fontMaterial.shader != shaderToUse)
		{
			Debug.Log("Set Font Shader from " + fontMaterial.shader + " to " + shaderToUse);
			fontMaterial.shader = shaderToUse;
		}
	}
}
