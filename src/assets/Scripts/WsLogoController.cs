/*
 * Plays a logo intro timed from Start and driven by the loudness of an audio clip, then switches
 * to a legal screen. Update animates the logo textures and sets the glow rect and colours that
 * OnGUI draws. Once the clip length plus half a second has passed, Update starts legalNow once,
 * which hides the logo, fades in the legal elements and sets done three seconds later.
 */
using UnityEngine;
using System.Collections;

public class WsLogoController : MonoBehaviour 
{
	public GUITexture 	Icon;
	public GUITexture	FxA;
	public GUITexture	TypeA;
	public GUITexture	TypeB;
	public GUITexture	Associate;
	public AudioSource	Audio;
	public AudioSource	AudioPing;
	public UiFade[]		LegalElements;
	public GUIText		Warning;
	public string		warningMsg;
	public GUIText		Disclaim;
	public string		disclaimMsg;
	public Material 	glowShader;
	public Texture 		glowMask;
	public Texture 		glowSecondary;
	public AnimationCurve glowAnim;
	public AnimationCurve glowAlpha;
	public Color 		glowColor;
	public Color 		glow2ndColor;
	public float 		PingDelay = 0.75f;
	[HideInInspector] public bool done;
	[HideInInspector] public bool logoDone;
	[HideInInspector] public bool startLegal;
	private float		tOffset;
	private bool		drawFx = true;
	private Rect		glowSize;
	private float 		tTotal = 1f;
	private GetAudioData aData;
	
	void Start()
	{
		aData 	= Audio.GetComponent<GetAudioData>();
		tTotal 	= Audio.clip.length;
		tOffset = Time.time;
		glowSize = new Rect(0f,0f,Screen.width,Screen.height);
		StartCoroutine(playPingDelay());
	}
	void Update()
	{
		if(!logoDone)
		{
			// Mathf.Lerp clamps its factor, so oVal rises from 0 to 1 over the first second and
			// fxVal from 0 to 0.5 between 0.5 and 1.5 seconds.
			float oVal 	= Mathf.Lerp(0f,1.0f,Time.time-tOffset);
			float fxVal 	= Mathf.Lerp(0f,0.5f,Time.time-tOffset-0.5f);
			float aniPos = Time.time-tOffset;
			
			float cOff = Mathf.Clamp(oVal+(aData.rmsValue*1.5f),0,2);
			
			glowSize = scaleCorrected(Screen.width*glowAnim.Evaluate(aniPos),Screen.height*glowAnim.Evaluate(aniPos));
			glowColor = new Color(glowColor.r,glowColor.g,glowColor.b,glowAlpha.Evaluate(aniPos)*0.5f);
			glow2ndColor = new Color(glow2ndColor.r,glow2ndColor.g,glow2ndColor.b,glowAlpha.Evaluate(aniPos)*0.5f);
			
			// With oVal at 1, FxA stays invisible until the audio RMS exceeds 0.1, because rms*1.5
			// must add more than 0.15 to cancel the 1.15 offset.
			FxA.color 		= new Color(0.5f,0.5f,0.5f,cOff-1.15f);
			
			// Icon alpha is negative until 2 seconds in and is capped at 0.5 from 2.5 seconds on.
			Icon.color		= new Color(0.5f,0.5f,0.5f,Mathf.Min(aniPos-2f,0.5f));
			
			TypeA.color = TypeB.color = new Color(0.5f,0.5f,0.5f,(fxVal-(aData.rmsValue*0.75f)));
			
			logoDone = aniPos >= tTotal+0.5f;
		}else if(logoDone && !startLegal)
		{
			// Set before the coroutine starts so that later frames match neither branch and
			// legalNow runs only once.
			startLegal = true;
			StartCoroutine(legalNow());
		}
	}
	void OnGUI()
	{
		// OnGUI is called for several event types per frame, and drawing only on Repaint keeps the
		// glows from being drawn more than once.
		if(drawFx && Event.current.type.Equals(EventType.Repaint))
		{
			Graphics.DrawTexture(glowSize, glowMask,new Rect(0,0,1f,1f),0,0,0,0,glowColor, glowShader);
			Graphics.DrawTexture(glowSize, glowSecondary,new Rect(0,0,1f,1f),0,0,0,0,glow2ndColor, glowShader);
		}
	}
	IEnumerator legalNow()
	{
		Icon.enabled = FxA.enabled = TypeA.enabled = TypeB.enabled = Associate.enabled = drawFx = false;
		foreach(UiFade f in LegalElements){
			f.FadeIn();
		}
		Warning.text	= warningMsg.ToUpper();
		Disclaim.text	= disclaimMsg.ToUpper();
		yield return new WaitForSeconds(3f);
		done = true;
	}
	Rect scaleCorrected(float wantedWidth, float wantedHeight)
	{
		// Centres the rect on screen: at 1920x1080, a 960x540 request starts at (480, 270).
		return new Rect((Screen.width-wantedWidth)*0.5f,(Screen.height-wantedHeight)*0.5f,wantedWidth,wantedHeight);
	}
	IEnumerator playPingDelay()
	{
		yield return new WaitForSeconds(PingDelay);
		if(AudioPing){AudioPing.Play();}
	}
}
