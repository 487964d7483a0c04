/*
 * At start, recursively adds renderQueueVariation to the material render queue of this GameObject
 * and each descendant; a throwing renderer access is caught, so recursion still continues.
 */
using UnityEngine;

public class AdjRenderQueue : MonoBehaviour {

	public int renderQueueVariation;

	// Use this for initialization
	void Start () {
		bringRendererFront (gameObject);
	}

	void bringRendererFront(GameObject g)
	{
		try{
			g.renderer.material.renderQueue = g.renderer.material.renderQueue + renderQueueVariation;
		}catch(System.Exception es){} 
		for(int i=0;i<g.transform.childCount;i++)
		{
			bringRendererFront(g.transform.GetChild(i).gameObject);
		}
	}
}
