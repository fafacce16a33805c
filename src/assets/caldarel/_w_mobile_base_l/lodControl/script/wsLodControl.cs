/*
 * Switches the meshes of a group of wsLodMesh components between LOD stages, depending on where an
 * actor stands on the x-z plane relative to one or more rectangular or circular areas. The actor
 * is the main camera or, unless PassThruActor is set, a VehicleCOM found while the camera is named
 * 'cam'. Start fixes the test mode once from Rectangular and the area count. Update tests the
 * areas in array order and calls SwitchTo on every cluster member only when the stage changes. The
 * gizmo methods set origins and sizes in the editor and draw the areas and state icons.
 */
using UnityEngine;
using System.Collections;

public class wsLodControl : MonoBehaviour {

	private enum controlModeData { RectSingle, RectMulti, CircSingle, CircMulti }

	[System.Serializable]
	public class RootData
	{
	   public bool UseCollectiveOrigine = false;

	   public bool GetCenter = false;
	   public bool SyncCenter = false;
	   public bool Rectangular = true;

	   public Vector3 CollectiveOrigine = Vector3.zero;

	   [System.Serializable]
	   public class AreaData
	   {
		  public bool InheritBoundPos = false;
				
		  public LodStages AssociatedStage = LodStages.Undefined;

		  public Vector2 Origine = Vector2.zero;
		  public Vector2 Size = Vector2.zero;
	   }

	   public AreaData[] Areas = new AreaData[0];

	   public LodStages OutsideAreasStage = LodStages.Farest;
	}

	public RootData Root = new RootData();
	public wsLodMesh[] Cluster = new wsLodMesh[0];

	public bool PassThruActor = false;

	private float rx;
	private float ry;

	private controlModeData controlMode;
	private Transform source;
	private LodStages lastState = LodStages.Undefined;

	void Start () 
	{
		// The component removes itself when there are no areas, or no cluster even after falling
		// back to a wsLodMesh on this object.
		if(Root.Areas.Length == 0)
		{
		   Destroy(this);
		}

		if(Cluster.Length == 0)
		{
		   if(GetComponent<wsLodMesh>())
		   {
			  Cluster = new wsLodMesh[]{GetComponent<wsLodMesh>()};
		   }

		   if(Cluster.Length == 0)
		   {
			  Destroy(this);
		   }
		}

		if(Camera.main) { source = Camera.main.transform; }
		// Without a main camera source stays null and every test uses the world origin as the
		// actor position.
		if(!PassThruActor && source) { StartCoroutine(getRightActor()); }


		// set up the operation mode
		controlMode = (Root.Rectangular) ? ((Root.Areas.Length == 1) ? controlModeData.RectSingle : controlModeData.RectMulti) : ((Root.Areas.Length == 1) ? controlModeData.CircSingle : controlModeData.CircMulti);
	}

	IEnumerator getRightActor()
	{
	   // Polls once a second while the actor is still named 'cam' and takes the transform of any
	   // VehicleCOM found. The loop ends once source has another name.
	   while (source.name == "cam") 
	   {
		  if(FindObjectOfType<VehicleCOM>()) { source = FindObjectOfType<VehicleCOM>().transform; }
		  yield return new WaitForSeconds(1f);
	   }
	}
	
	void Update () 
	{
	   switch(controlMode)
	   {
		  case(controlModeData.RectSingle):
			 rectangularSingleUpdate();
			 break;
		  case(controlModeData.RectMulti):
			 rectangularMultiUpdate();
			 break;
		  case(controlModeData.CircSingle):
			 circularSingleUpdate();
			 break;
		  case(controlModeData.CircMulti):
			 circularMultiUpdate();
			 break;
	   }

	   // SyncCenter moves every area origin onto this object each frame, after this frame's test.
	   if(Root.SyncCenter) { Root.CollectiveOrigine = transform.position; foreach(var a in Root.Areas) a.Origine = new Vector2(transform.position.x, transform.position.z); }
	}

	void rectangularSingleUpdate()
	{
	   if(checkRect(get2dActorPos(), Root.Areas[0].Size, Root.Areas[0].Origine))
	   {
		  switchToAssociate(0);
	   }
	   else
	   {
		  switchToLast();
	   }
	}

	void rectangularMultiUpdate()
	{
	   for (int i = 0, s = Root.Areas.Length; i < s; i++) 
	   {
		  // The first area in array order that contains the actor wins, so overlapping areas must
		  // run from the nearest stage outward. The outside stage is used only after the last area
		  // fails.
		  if(checkRect(get2dActorPos(), Root.Areas[i].Size, Root.Areas[i].Origine))
		  {
			 switchToAssociate(i);
			 break;
		  }
		  else
		  {
			 if(i == s-1)
			 {
				switchToLast();
			 }
		  }
	   }
	}

	void circularSingleUpdate()
	{
	   // here we take only x of the size
	   if(checkCircular(get2dActorPos(), Root.Areas[0].Origine, Root.Areas[0].Size.x))
	   {
		  switchToAssociate(0);
	   }
	   else
	   {
		  switchToLast();
	   }
	}

	void circularMultiUpdate()
	{
	   // here we take only x of the size
	   for (int i = 0, s = Root.Areas.Length; i < s; i++) 
	   {
		  if(checkCircular(get2dActorPos(), Root.Areas[i].Origine, Root.Areas[i].Size.x))
		  {
			 switchToAssociate(i);
			 break;
		  }
		  else
		  {
			 if(i == s-1)
			 {
				switchToLast();
			 }
		  }
	   }
	}

	void switchToLast()
	{
	   // The stage is pushed to the cluster only when it changes, so meshes are not reassigned
	   // every frame.
	   if(lastState != Root.OutsideAreasStage)
	   {
		  foreach(var c in Cluster) { c.SwitchTo(Root.OutsideAreasStage); }
		  lastState = Root.OutsideAreasStage;
	   }
	}

	void switchToAssociate(int slot)
	{
	   if(lastState != Root.Areas[slot].AssociatedStage)
	   {
		  foreach(var c in Cluster) { c.SwitchTo(Root.Areas[slot].AssociatedStage); }
		  lastState = Root.Areas[slot].AssociatedStage;
	   }
	}

	Vector2 get2dActorPos()
	{
	   if(source) { return new Vector2(source.position.x, source.position.z); } else {return Vector2.zero; }
	}

	bool checkRect(Vector2 actor, Vector2 size, Vector2 origine)
	{
	   rx = size.x/2f;
	   ry = size.y/2f;

	   // Tests whether the origin lies in a box of the given size centred on the actor, which
	   // matches the actor lying in the box around the origin. Size (10, 6), origin (0, 0) and
	   // actor (4, 2) give rx 5, ry 3 and a hit.
	   return ((origine.x >= actor.x-rx) && (origine.x <= actor.x+rx) && (origine.y >= actor.y-ry) && (origine.y <= actor.y+ry));
	}

	/// <summary>
	/// The Vector2 arguments become Vector3 with z 0, so this is the distance on the x-z plane.
	/// </summary>
	bool checkCircular(Vector3 actor, Vector3 origine, float radius)
	{
	   return (Vector3.Distance(actor, origine) <= radius);
	}

	void OnDrawGizmosSelected()
	{
	   // redefine the cluster on unselected init boot
	   if(Cluster.Length == 0)
	   {
		  if(GetComponent<wsLodMesh>())
		  {
			 Cluster = new wsLodMesh[]{GetComponent<wsLodMesh>()};
		  }
		  else
		  {
			 Cluster = GetComponentsInChildren<wsLodMesh>();
		  }
	   }

	   // set center if wanted
	   if(Root.GetCenter)
	   {
		  if(renderer)
		  {
			 Root.CollectiveOrigine = new Vector3(renderer.bounds.center.x, 0f, renderer.bounds.center.z);
		  }
		  else
		  {
			 Root.CollectiveOrigine = new Vector3(transform.position.x, 0f, transform.position.z);
		  }
	   }

	   // sync with that point
	   if(Root.SyncCenter)
	   {
		  Root.UseCollectiveOrigine = true;
		  Root.CollectiveOrigine = transform.position;
	   }

	   if(Root.Areas.Length > 0 && Cluster.Length > 0)
	   {
		  for (int i = 0, s = Root.Areas.Length; i < s; i++) 
		  {
			 // if origine self setting is wanted, give it to me
			 if(Root.Areas[i].InheritBoundPos)
			 {
				if(Cluster.Length <= 0)
				{
				   if(renderer)
				   {
					  Root.Areas[i].Origine = new Vector2(renderer.bounds.center.x, renderer.bounds.center.z);
				   }
				   else
				   {
					  Root.Areas[i].Origine = new Vector2(transform.position.x, transform.position.z);
				   }
				}
				else
				{
				   // InheritBoundPos takes the origin from the first cluster member's bounds
				   // centre.
				   Root.Areas[i].Origine = new Vector2(Cluster[0].renderer.bounds.center.x, Cluster[0].renderer.bounds.center.z);
				}
			 }

			 // otherwise use center for all lod spheres
			 if(Root.UseCollectiveOrigine)
			 {
				Root.Areas[i].Origine = new Vector2(Root.CollectiveOrigine.x, Root.CollectiveOrigine.z);

				// With a shared origin each next area is kept at least 0.1 larger on both axes.
				// Sizes (10, 10) then (8, 12) become (10, 10) then (10.1, 12), and the growth
				// carries on down the array.
				if(i+1 < Root.Areas.Length)
				{
				   if(Root.Areas[i+1].Size.x <= Root.Areas[i].Size.x) { Root.Areas[i+1].Size.x = Root.Areas[i].Size.x +0.1f; }
				   if(Root.Areas[i+1].Size.y <= Root.Areas[i].Size.y) { Root.Areas[i+1].Size.y = Root.Areas[i].Size.y +0.1f; }
				}
			 }

			 // rectangular mode to false; make sure x and y are equal
			 if(!Root.Rectangular && Root.Areas[i].Size.x != Root.Areas[i].Size.y)
			 {
				// Circular areas are made square using the larger side, since only x is read as
				// the radius.
				if(Root.Areas[i].Size.x > Root.Areas[i].Size.y)
				{
				   Root.Areas[i].Size.y = Root.Areas[i].Size.x;
				}
				else if(Root.Areas[i].Size.y > Root.Areas[i].Size.x)
				{
				   Root.Areas[i].Size.x = Root.Areas[i].Size.y;
				}
			 }
		  }

		  // draw gizmos
		  // rectangular
		  if(Root.Rectangular)
		  {
			 if(Root.UseCollectiveOrigine)
			 {
				for (int i = 0, s = Root.Areas.Length; i < s; i++) 
				{
				   Gizmos.color = getAssociatedColor(Root.Areas[i].AssociatedStage);
				   Gizmos.DrawWireCube(Root.CollectiveOrigine, new Vector3(Root.Areas[i].Size.x, 0.1f, Root.Areas[i].Size.y));
				}
			 }
			 else
			 {
				for (int i = 0, s = Root.Areas.Length; i < s; i++) 
				{
				   Gizmos.color = getAssociatedColor(Root.Areas[i].AssociatedStage);
				   Gizmos.DrawWireCube(new Vector3(Root.Areas[i].Origine.x, Root.CollectiveOrigine.y, Root.Areas[i].Origine.y), new Vector3(Root.Areas[i].Size.x, 0.1f, Root.Areas[i].Size.y));
				}
			 }
		  }
		  else
		  {
			 for (int i = 0, s = Root.Areas.Length; i < s; i++) 
			 {
				Gizmos.color = getAssociatedColor(Root.Areas[i].AssociatedStage);
				Gizmos.DrawWireSphere(new Vector3(Root.Areas[i].Origine.x, Root.CollectiveOrigine.y, Root.Areas[i].Origine.y), Root.Areas[i].Size.x);
			 }
		  }
	   }

	   // draw icons
	   foreach(var c in Cluster)
	   {
		  var iconPos = c.renderer.bounds.center;
		  Gizmos.DrawIcon(iconPos, "gizmo_lod_connected");
	   }
	}

	void OnDrawGizmos()
	{
	   if(Root.Areas.Length > 0)
	   {
		  // The state icon sits on the single cluster member, or otherwise 2 units above the first
		  // area's origin.
		  var statePos = (Cluster.Length == 1 ? Cluster[0].renderer.bounds.center : new Vector3(Root.Areas[0].Origine.x, 2f, Root.Areas[0].Origine.y));

		  switch(lastState)
		  {
			 case(LodStages.Undefined):
				Gizmos.DrawIcon(statePos, "gizmo_lod_state_sleep");
				break;
			 case(LodStages.Near):
				Gizmos.DrawIcon(statePos, "gizmo_lod_state_near");
				break;
			 case(LodStages.Medium):
				Gizmos.DrawIcon(statePos, "gizmo_lod_state_mid");
				break;
			 case(LodStages.Far):
				Gizmos.DrawIcon(statePos, "gizmo_lod_state_far");
				break;
			 case(LodStages.Farest):
				Gizmos.DrawIcon(statePos, "gizmo_lod_state_farest");
				break;
		  }
	   }
	}

	Color getAssociatedColor(LodStages stage)
	{
	   // Red, orange, yellow and yellow-green stand for Near through Farest and blue for any other
	   // stage, all at half alpha.
	   switch(stage)
	   {
		  case(LodStages.Near):
			 return new Color(1f, 0f, 0f, 0.5f);
		  case(LodStages.Medium):
			 return new Color(1f, 0.5f, 0f, 0.5f);
		  case(LodStages.Far):
			 return new Color(1f, 1f, 0f, 0.5f);
		  case(LodStages.Farest):
			 return new Color(0.5f, 1f, 0f, 0.5f);
		  default:
			 return new Color(0f, 0f, 1f, 0.5f);
	   }
	}
}
