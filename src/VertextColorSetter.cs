using UnityEngine;
using System.Collections;

/// <summary>
/// Blends every vertex colour of the mesh on this object to one colour. Without a MeshFilter the
/// renderer's material colour is set instead.
/// </summary>
public class VertextColorSetter : MonoBehaviour {

	Mesh meshForThis;

	void Awake(){
		MeshFilter filter = GetComponent<MeshFilter>();

		if(filter == null)
			return;

		// filter.mesh gives this object its own mesh instance, so colour changes do not reach
		// other objects.
		meshForThis = filter.mesh;
	}

	/// <summary>
	/// Fades from one colour to the other over duration seconds; a new call replaces a running fade.
	/// An inactive object, or a duration of 0, takes the end colour at once.
	/// </summary>
	public void AnimateColor(Color from, Color to, float duration){
		StopAllCoroutines();

		if(duration <= 0f || gameObject.activeInHierarchy == false){
			SetVertextColor(to);
			return;
		}
		StartCoroutine(AnimateColorCoroutine(from, to, duration));
	}

	IEnumerator AnimateColorCoroutine(Color from, Color to, float duration){
		float passed = 0;

		while(passed < duration){
			SetVertextColor(Color.Lerp(from, to, passed / duration));
			yield return passed += Time.deltaTime;
		}

		// The last step can stop short of 1, so the end colour is set after the loop.
		SetVertextColor(to);
	}

	void SetVertextColor(Color color){
		if(meshForThis != null){
			// A mesh whose colours were never set gets one per vertex.
			int count = meshForThis.colors.Length > 0 ? meshForThis.colors.Length : meshForThis.vertices.Length;
			Color[] colors = new Color[count];

			for (int i = 0; i < colors.Length; i++) {
				colors[i] = color;
			}
			meshForThis.colors = colors;
			return;
		}

		Renderer target = GetComponent<Renderer>();
		if(target != null && target.material != null){
			target.material.color = color;
		}
	}
}
