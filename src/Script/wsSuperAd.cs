/*
 * Fetches a remote ad image and shows it as a GUITexture child of this object, or only hands the
 * texture over in TextureOnly mode. Start settles the mode and alignment first. Update then starts
 * loadImages whenever no load is running and neither a display texture nor a delivered texture
 * exists, so a failed load is tried again after its six-second pause. loadImages reads a text from
 * ca and looks it up with gSys.FromAdCache, or downloads caa plus that text. It passes the texture
 * to createAdField, which sizes and places it through getAlignedRect or getAttachedRect.
 */
using UnityEngine;
using System.Collections;

public class wsSuperAd : MonoBehaviour{

	//---

	public enum AlignModes {Left, Right, Center, TopCenter, TopLeft, TopRight, BottomCenter, BottomLeft, BottomRight}
	public enum SuperAdModes {Smart, SmartRefAlign, Legacy, TextureOnly}

	//---

	private bool loading = false;
	public string ca = string.Empty; // referer
	public string caa = string.Empty; // direct link
	public SuperAdModes AdMode = SuperAdModes.SmartRefAlign;
	public AlignModes Alignment = AlignModes.Center;

	public GUITexture ReferenceField;
	[HideInInspector]
	public Texture2D deliveredTexture;
	[HideInInspector]
	public GUITexture displayTex;

	private string deliveredMsg = string.Empty;

	public GUIText adlog;
	private bool swapNow;

	//---

	void Start(){

		// Without a reference field the attached layout has nothing to read, so the mode drops to
		// Smart and Alignment places the ad instead.
		if(AdMode == SuperAdModes.SmartRefAlign && !ReferenceField)
		{
			AdMode = SuperAdModes.Smart;
			Debug.LogError("[wsSuperAd]: You try to align the ad, but the ReferenceField is empty.");
		}
		if(AdMode == SuperAdModes.Legacy && (Alignment != AlignModes.TopCenter))
		{
			Alignment = AlignModes.TopCenter;
			Debug.LogWarning("[wsSuperAd]: Legacy ad can only be aligned to top center.");
		}

	}

	void Update(){

		if(displayTex)
		{
			if(AdMode == SuperAdModes.SmartRefAlign) // do some sync methods with the attach
			{
				// Copies the reference field's colour every frame, so the ad fades along with it.
				displayTex.color = ReferenceField.color;
			}
		}
		else
		{
			// In TextureOnly mode displayTex is destroyed but deliveredTexture stays set, which
			// stops any further load.
			if(!loading && !displayTex && !deliveredTexture)
			{
				loading = true;
				StartCoroutine(loadImages());
			}
		}

	}

	IEnumerator loadImages(){

		//---

		WWW data = new WWW(ca);
		yield return data;
		if(string.IsNullOrEmpty(data.error)){

			var linkLoc = data.text;

			if(!string.IsNullOrEmpty(linkLoc)){

				var cached = gSys.FromAdCache(linkLoc);

				// A texture from the cache that is narrower than 100 pixels is not used; the image
				// is downloaded again and then stored with gSys.ToAdCache.
				if(cached.width < 100) // allow the next ad img to display
				{
					var aTex = new WWW(caa + linkLoc);
					yield return aTex;
					if(aTex.isDone && string.IsNullOrEmpty(aTex.error) && aTex.texture) // parse it
					{
						createAdField(aTex.texture);
						gSys.ToAdCache(aTex);
					}
				}
				else
				{
					createAdField(cached);
				}

			}
		}

		//---

		yield return new WaitForSeconds(6f);
		loading = false;

		//---
	}

	void createAdField(Texture2D tex){

		//---

		var newAdField = new GameObject("sField");
		newAdField.transform.parent = transform;
		// Zero x and y scale leaves the GUITexture sized by its pixelInset alone, in pixels.
		newAdField.transform.localScale = new Vector3(0f, 0f, 1f);
		displayTex = newAdField.AddComponent<GUITexture>();
		displayTex.texture = tex;

		//---

		switch (AdMode)
		{
			case SuperAdModes.Smart:
			case SuperAdModes.Legacy:
				displayTex.transform.localPosition = Vector3.zero;
				displayTex.pixelInset = getAlignedRect(tex.width, tex.height);
				break;
			case SuperAdModes.SmartRefAlign:
				displayTex.transform.position = ReferenceField.transform.position;
				displayTex.pixelInset = getAttachedRect(tex.width, tex.height, ReferenceField.pixelInset);
				break;
			case SuperAdModes.TextureOnly:
				Destroy(displayTex.gameObject);
				deliveredTexture = tex;
				break;
		}

		//---

	}

	Rect getAttachedRect(float w, float h, Rect attachTo){ // only accessible in smart mode

		switch(gSys.Info.SizeModeLegacy)
		{
			case ScreenSizes.LD:
				// LD divides the size by 2.15 and MD by 2.15/1.6. A 430-pixel-wide image becomes
				// 200 on LD and 320 on MD; other screen sizes keep the size unchanged.
				w = Mathf.Round(w / 2.15f);
				h = Mathf.Round(h / 2.15f);
				break;
			case ScreenSizes.MD:
				w = Mathf.Round(w / 2.15f * 1.6f);
				h = Mathf.Round(h / 2.15f * 1.6f);
				break;
		}

		// The ad ends at the pivot's x and sits 2 pixels below the bottom of the reference field's
		// inset.
		return new Rect(-w, attachTo.y -(h +2), w, h);
	}

	Rect getAlignedRect(float w, float h){ // only accessible in smart mode

		var wf = (gSys.Info.SizeModeLegacy == ScreenSizes.LD) ? Mathf.Round(w / 2.15f) : ((gSys.Info.SizeModeLegacy == ScreenSizes.MD) ? Mathf.Round(w / 2.15f * 1.6f) : w);
		var hf = (gSys.Info.SizeModeLegacy == ScreenSizes.LD) ? Mathf.Round(h / 2.15f) : ((gSys.Info.SizeModeLegacy == ScreenSizes.MD) ? Mathf.Round(h / 2.15f * 1.6f) : h);

		var xx = 0f;
		var yy = 0f;

		// Offsets place the rect around the parent's position. Center with a 200x100 image gives
		// (-100, -50, 200, 100).
		switch(Alignment)
		{
			case AlignModes.Left:
				xx = 0f;
				yy = -(hf * 0.5f);
				break;
			case AlignModes.Right:
				xx = -(wf);
				yy = -(hf * 0.5f);
				break;
			case AlignModes.Center:
				xx = -(wf * 0.5f);
				yy = -(hf * 0.5f);
				break;
			case AlignModes.TopCenter:
				xx = -(wf * 0.5f);
				yy = -(hf);
				break;
			case AlignModes.BottomCenter:
				xx = -(wf * 0.5f);
				yy = 0f;
				break;
			case AlignModes.TopRight:
				xx = -(wf);
				yy = -(hf);
				break;
			case AlignModes.TopLeft:
				xx = 0f;
				yy = -(hf);
				break;
			case AlignModes.BottomRight:
				xx = -(wf);
				yy = 0f;
				break;
			case AlignModes.BottomLeft:
				xx = 0f;
				yy = 0f;
				break;
			default:
				xx = -(wf * 0.5f);
				yy = -(hf * 0.5f);
				break;
		}

		return new Rect(xx, yy, wf, hf);
	}

	//---
}
