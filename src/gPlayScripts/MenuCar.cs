using UnityEngine;

public class MenuCar : MonoBehaviour {
	public Vector3 SpawnPosition;
	public Quaternion SpawnRotation = Quaternion.identity;
	public float ShadePower = 1f; // body material intensity
	Renderer[] parts;
	void Awake(){//hidden until the menu has loaded its textures
		parts=GetComponentsInChildren<Renderer>();
		foreach(Renderer r in parts)r.enabled=false;
	}
	public void AwakeNow(){
		foreach(Renderer r in parts)if(r)r.enabled=true;
	}
}
