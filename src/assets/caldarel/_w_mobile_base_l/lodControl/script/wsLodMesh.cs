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
	private MeshFilter meshInput;
	[HideInInspector]
	public MeshRenderer render;

	public void Awake()
	{
	   meshInput = GetComponent<MeshFilter>();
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
				meshInput.mesh = Near;  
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
				meshInput.mesh = Medium; 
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
				meshInput.mesh = Far;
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
				meshInput.mesh = Farest;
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
	   meshInput.mesh = null;
	}
}
