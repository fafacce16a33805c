/*
 * Blends a screen tint and the player car's shine toward tones chosen by sToneArea zones. Each
 * frame, Update picks target states from the zones. When a target changes, it recomputes that goal
 * and clears the matching applied flag, and applyViewTone and applyCarTone then ease toward the
 * goal over several frames. Car and wheel materials are fetched lazily through GamePlayControl,
 * and passThru skips every car lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class sToneControl : MonoBehaviour
{
    private States lastState = States.Normal;
    public enum States
    {
        Normal,
        Bright,
        HalfTone,
        Dark,
        Undefined
    }

    public States CurrentViewState = States.Undefined;
    public States CurrentActorState = States.Undefined;
    public States TargetViewState = States.Undefined;
    public States TargetActorState = States.Undefined;

    public Color cNormal, cBright, cBurn, cHalfTone, cDark, cDarken;
    private Color cCurrent, cGrab, cTarget;

    public Transform myMesh;
    private bool appliedView;
    private bool carMatToneable = true, wheelMatToneable = true;
    private bool appliedCar;
    private int anyViewChanges;
    private int anyActorChanges;
    private float carSourceShininess;
    private float sFactor, sTarget;

    private Material myMat;
    private Material carMat;
    private Material wheelMat;

    List<sToneArea> Areas;

    Rect viewRect, regionRect;

    public Material toneShader;
    public Texture toneMask;

    public bool passThru;


    private void Start()
    {
        if (gSys.Settings.sTone)
        {
            // The shared material is tinted, so every renderer using it changes too. Only zones
            // present at Start are tracked.
            myMat = myMesh.renderer.sharedMaterial;
            myMesh.renderer.enabled = true;

            var found = FindObjectsOfType<sToneArea>();

            Areas = new List<sToneArea>();

            foreach (var area in found)
                Areas.Add(area);

            appliedView = false;
        }
        else
        {
            if (myMesh)
                Destroy(myMesh.gameObject);

            // Disabling first stops Update from running before the deferred Destroy takes effect.
            enabled = false;
            Destroy(this);
        }
    }


    private void Update()
    {
        myMesh.rotation = Quaternion.identity;

        // When several zones contain the point, the last one in the list wins.
        foreach (var zone in Areas)
        {
            if (zone.ViewState)
            {
                TargetViewState = zone.ZoneState;
                anyViewChanges++;
            }

            if (!passThru)
                if (zone.ActorState)
                {
                    TargetActorState = zone.ZoneState;
                    anyActorChanges++;
                }
        }

        // The counters only record that some zone matched this frame; with no match, the target
        // falls back to Normal.
        if (anyViewChanges > 0) anyViewChanges = 0;
        else TargetViewState = States.Normal;

        if (anyActorChanges > 0) anyActorChanges = 0;
        else TargetActorState = States.Normal;

        if (CurrentViewState != TargetViewState) {
            CurrentViewState = TargetViewState;
            cTarget = getViewToneColor;
            appliedView = false;
        }

        if (CurrentActorState != TargetActorState) {
            CurrentActorState = TargetActorState;
            sTarget = getActorShininess;
            appliedCar = false;
        }

        if (!appliedView)
            applyViewTone();

        if (carMatToneable)
            if (!appliedCar)
                applyCarTone();
    }

    private void applyViewTone()
    {
        // Covers a deltaTime*2 share of the remaining gap each frame, starting from transparent
        // black.
        cCurrent = Color.Lerp(cCurrent, cTarget, Time.deltaTime*2);
        myMat.SetColor("_TintColor", cCurrent);
        appliedView = cCurrent == cTarget;
    }

    private void applyCarTone()
    {
        // Once within 0.025 of the goal, the factor snaps to it so appliedCar can become true. For
        // example, easing from 1 toward 0.65 jumps to 0.65 once it drops below 0.675.
        sFactor = Mathf.Lerp(sFactor, sTarget, Time.deltaTime*3);

        // Until carMat is found, the lookup repeats each frame. A material lacking _Intensity
        // clears carMatToneable, which stops Update from calling here.
        if (carMat)
        {
            sFactor = (sFactor > sTarget && sFactor - 0.025f < sTarget) ||
                      (sFactor < sTarget && sFactor + 0.025f > sTarget) ? sTarget : sFactor;

            // The car scales its own base shininess, while the wheel uses a fixed base of 2.
            carMat.SetFloat("_Intensity", carSourceShininess * sFactor);
            
            if (wheelMat)
                wheelMat.SetFloat("_Intensity", 2.0f * sFactor);
            else if(wheelMatToneable)
                wheelMat = getWheelMaterial;
        }
        else if (carMatToneable)
            carMat = getCarMaterial;

        appliedCar = sFactor == sTarget;
    }

    private Color getViewToneColor
    {
        get
        {
            switch (TargetViewState)
            {
                case States.Bright: return cBright;
                case States.Normal: return cNormal;
                case States.HalfTone: return cHalfTone;
                case States.Dark: return cDark;
                default: return cNormal;
            }
        }
    }

    private float getActorShininess
    {
        get
        {
            switch (TargetActorState)
            {
                case States.Bright: return 1.25f;
                case States.Normal: return 1f;
                case States.HalfTone: return 0.85f;
                case States.Dark: return 0.65f;
                default: return 1f;
            }
        }
    }

    /// <summary>
    /// Besides returning the material, this records whether it supports _Intensity and the car's
    /// base shininess.
    /// </summary>
    private Material getCarMaterial
    {
        get
        {
            GamePlayControl instance = null;

            if (!passThru)
                instance = FindObjectOfType<GamePlayControl>();

            if (instance && instance.pInfo && instance.pInfo.CarMaterial)
            {
                carMatToneable = instance.pInfo.CarMaterial.HasProperty("_Intensity");
                carSourceShininess = instance.pInfo.Shininess;
                return instance.pInfo.CarMaterial;
            }

            return null;
        }
    }

    private Material getWheelMaterial
    {
        get {

            GamePlayControl instance = null;

            if (!passThru)
                instance = FindObjectOfType<GamePlayControl>();

            if (instance && instance.pInfo && instance.pInfo.vpSource && instance.pInfo.vpSource.axles.Length > 0
                && instance.pInfo.vpSource.axles[0].leftWheel
                && instance.pInfo.vpSource.axles[0].leftWheel.wheelTransform.renderer) {
            
                wheelMatToneable = instance.pInfo.vpSource.axles[0].leftWheel.wheelTransform.renderer.sharedMaterial.HasProperty("_Intensity");
                return instance.pInfo.vpSource.axles[0].leftWheel.wheelTransform.renderer.sharedMaterial;
            }

            return null;
        }
    }
}
