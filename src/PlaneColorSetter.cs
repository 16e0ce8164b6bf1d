/*
 * Drives the vertex colors of a four-vertex mesh. It can set one color everywhere, blend per
 * vertex between the serialized from/to arrays, or animate such a blend over time with a
 * coroutine. All writes go to the mesh instance taken from the MeshFilter in Awake.
 */
using UnityEngine;
using System.Collections;

public class PlaneColorSetter : MonoBehaviour {

    Mesh meshForThis;


    [SerializeField]
    Color[] from = new Color[4];

    [SerializeField]
    Color[] to = new Color[4];

    void Awake(){
        MeshFilter filter = GetComponent<MeshFilter>();
        
        if(filter == null)
            return;
        
        // MeshFilter.mesh gives this renderer its own mesh instance, so color changes don't reach
        // other objects that share the asset.
        meshForThis = filter.mesh;
    }
	
	/// <summary>
	/// Stopping the running coroutines first keeps a new animation from competing with an earlier
	/// one on the same mesh.
	/// </summary>
	public void AnimatePlaneColor(Color[] from, Color[] to, float duration){
        StopAllCoroutines();
        StartCoroutine(AnimatePlaneColorCoroutine(from, to, duration));
	}

    IEnumerator AnimatePlaneColorCoroutine(Color[] from, Color[] to, float duration){
        float passed = 0;
        
        while(passed < duration){            
            SetPlaneVertextColor(from, to, passed / duration);
            // passed grows by each frame's deltaTime. Once it reaches duration the loop ends, and
            // the colors snap exactly to the end array.
            yield return passed += Time.deltaTime;
        }
        
        SetPlaneVertextColor(to);
    }

    /// <summary>
    /// The loop length comes from the from array but writes into a four-slot buffer. Here from must
    /// hold at most four entries, and to at least as many as from.
    /// </summary>
    void SetPlaneVertextColor(Color[] from, Color[] to, float lerpValue){
        Color[] colors = new Color[4];
        
        for (int i = 0; i < from.Length; i++) {
            colors[i] = Color.Lerp(from[i], to[i], lerpValue);
        }
        SetPlaneVertextColor(colors);
    }

    void SetPlaneVertextColor(Color[] colors){
        meshForThis.colors = colors;
    }

    /// <summary>
    /// Uses the serialized arrays, so 0 gives the from colors, 1 gives the to colors, and 0.5 gives
    /// their midpoint for each vertex.
    /// </summary>
    public void SetlerpValue(float lerpValue){ 
        Color[] colors = new Color[4];
        
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = Color.Lerp(from[i], to[i], lerpValue);
        }
        SetPlaneVertextColor(colors);
    }

    public void SetColor(Color color){ 
        Color[] colors = new Color[meshForThis.colors.Length];
        
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = color;
        }
        meshForThis.colors = colors;
    }


    Color[] GetColor(){
        Color[] colors = meshForThis.colors;
        
        return colors;
    }

}
