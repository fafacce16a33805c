/*
 * Holds up to four meshes for LOD stages and puts the one asked for into this object's MeshFilter.
 * Awake caches the filter and renderer, so SwitchTo works only after Awake. A stage without a mesh
 * hides the renderer and clears the filter. Stages other than the four named ones change nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class wsLodMesh : MonoBehaviour {

	// origine existing meshes to use
	public Mesh Near;
	public Mesh Medium;
	public Mesh Far;
	public Mesh Farest;

	// root components
	private MeshFilter meshFilter;
	[HideInInspector]
	public MeshRenderer render;

	public void Awake()
	{
	   meshFilter = GetComponent<MeshFilter>();
	   render = GetComponent<MeshRenderer>();
	}

	//  switch to the right referenced mesh
	public void SwitchTo(LodStages stage)
	{
	   switch(stage)
	   {
		  case(LodStages.Near):
			 if(Near != null) 
			 { 
				meshFilter.mesh = Near;  
				render.enabled = true;
			 }
			 else
			 {
				culled();
			 }
			 break;
		  case(LodStages.Medium):
			 if(Medium != null)
			 { 
				meshFilter.mesh = Medium; 
				render.enabled = true;
			 }
			 else
			 {
				culled();
			 }
			 break;
		  case(LodStages.Far):
			 if(Far != null)
			 { 
				meshFilter.mesh = Far;
				render.enabled = true;
			 }
			 else
			 {
				culled();
			 }
			 break;
		  case(LodStages.Farest):
			 if(Farest != null)
			 { 
				meshFilter.mesh = Farest;
				render.enabled = true;
			 }
			 else
			 {
				culled();
			 }
			 break;
	   }
	}

	private void culled()
	{
	   render.enabled = false;
	   meshFilter.mesh = null;
	}
}
