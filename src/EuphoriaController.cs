/*
 * Runs a five-step escalation. Each UseDrop raises Level, starts a timed euphoria phase and eases
 * the character's movement values and the skybox tint and exposure toward that level's during
 * values; when the timer runs out, it eases them toward the after values. Awake copies the scene
 * skybox into a runtime material, and Start reads the character's starting stats as the first
 * origin. Update splits each frame's delta between the timer and the transition, and it fires
 * onFifthEffectSettled once after level 5 settles. Each drop also shows that level's scene object
 * under the character.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// При подборе артефакта увеличивает stage на 1 (от 1 до 5).
/// ВАЖНО: при каждом подборе вызывайте ИМЕННО
/// EuphoriaController.instance.UseDrop();
/// Иначе счётчик, время и эффекты не увидят очередной артефакт.
/// </summary>
public class EuphoriaController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static EuphoriaController instance;
    /// <summary>
    /// Absolute values exchanged with Character through GetEuphoriaParameters and
    /// SetEuphoriaParameters; the Min attributes clamp Inspector input only, not values set in
    /// code.
    /// </summary>
    [Serializable]
    public struct CharacterStats
    {
        [Min(0f)] public float moveSpeed;
        [Min(0f)] public float runAnimationSpeed;
        [Min(0f)] public float jumpForce;
        [Min(.1f)] public float footStep;
        [Min(.01f)] public float jumpCurveSpeed;

        public CharacterStats(float move, float runAnim, float jump, float _footStep, float curve)
        {
            moveSpeed = move;
            runAnimationSpeed = runAnim;
            jumpForce = jump;
            footStep = _footStep;
            jumpCurveSpeed = curve;
        }

        /// <summary>
        /// Each field is interpolated on its own; for example, t = 0.5 between moveSpeed 4.5 and
        /// 5.2 gives 4.85.
        /// </summary>
        public static CharacterStats Lerp(CharacterStats from, CharacterStats to, float t)
        {
            return new CharacterStats(
                Mathf.Lerp(from.moveSpeed, to.moveSpeed, t),
                Mathf.Lerp(from.runAnimationSpeed, to.runAnimationSpeed, t),
                Mathf.Lerp(from.jumpForce, to.jumpForce, t),
                Mathf.Lerp(from.footStep, to.footStep, t),
                Mathf.Lerp(from.jumpCurveSpeed, to.jumpCurveSpeed, t));
        }
    }

    /// <summary>
    /// duration is the euphoria timer, while the two transition times set how long stats and sky
    /// take to ease in either direction; both start together, so the longer one decides when a
    /// transition ends.
    /// </summary>
    [Serializable]
    public class LevelSettings
    {
        [Min(.01f)] public float duration = 10f;
        [Min(0f)] public float characterTransitionTime = .6f;
        [Min(0f)] public float skyTransitionTime = 1.2f;

        [Header("Absolute character values")]
        public CharacterStats duringEuphoria;
        public CharacterStats afterEuphoria;

        [Header("Sky during euphoria")]
        [ColorUsage(false, true)] public Color euphoriaSkyColor = Color.yellow;
        [Min(0f)] public float euphoriaExposure = 1f;

        [Header("Sky after euphoria")]
        [ColorUsage(false, true)] public Color afterSkyColor = Color.gray;
        [Min(0f)] public float afterExposure = 1f;
    }

    [Header("Reference to YOUR Character component")]
    [SerializeField] private Character character;

    [Header("Skybox shader properties (empty color = auto detect)")]
    [SerializeField] private string skyColorProperty = "";
    [SerializeField] private string skyExposureProperty = "_Exposure";

    /// <summary>
    /// The defaults get harsher per level: shorter timers, slower movement and a darker sky after
    /// the phase, down to black at exposure 0 on level 5.
    /// </summary>
    [Header("Level 1")]
    [SerializeField] private LevelSettings level1 = new LevelSettings
    {
        duration = 10f,
        characterTransitionTime = .6f,
        skyTransitionTime = 1.2f,
        duringEuphoria = new CharacterStats(5.2f, 1.05f, 8.2f, 1f, 2f),
        afterEuphoria = new CharacterStats(4.5f, 0.9f, 7f, 1.1f, 2.2f),
        euphoriaSkyColor = new Color(1f, .86f, .2f),
        euphoriaExposure = 1f,
        afterSkyColor = new Color(.8f, .8f, .8f),
        afterExposure = 1f
    };

    [Header("Level 2")]
    [SerializeField] private LevelSettings level2 = new LevelSettings
    {
        duration = 8f,
        characterTransitionTime = .7f,
        skyTransitionTime = 1.3f,
        duringEuphoria = new CharacterStats(4.6f, .95f, 7.4f, 1.1f, 2.2f),
        afterEuphoria = new CharacterStats(3.8f, .75f, 6f, 1.2f, 2.4f),
        euphoriaSkyColor = new Color(1f, .82f, .15f),
        euphoriaExposure = 1f,
        afterSkyColor = new Color(.6f, .6f, .6f),
        afterExposure = 1f
    };

    [Header("Level 3")]
    [SerializeField] private LevelSettings level3 = new LevelSettings
    {
        duration = 6f,
        characterTransitionTime = .8f,
        skyTransitionTime = 1.4f,
        duringEuphoria = new CharacterStats(3.9f, .8f, 6.4f, 1.2f, 2.4f),
        afterEuphoria = new CharacterStats(3f, .6f, 5f, 1.35f, 2.7f),
        euphoriaSkyColor = new Color(1f, .78f, .1f),
        euphoriaExposure = 1f,
        afterSkyColor = new Color(.4f, .4f, .4f),
        afterExposure = 1f
    };

    [Header("Level 4")]
    [SerializeField] private LevelSettings level4 = new LevelSettings
    {
        duration = 4f,
        characterTransitionTime = .9f,
        skyTransitionTime = 1.5f,
        duringEuphoria = new CharacterStats(3.1f, .65f, 5.4f, 1.35f, 2.7f),
        afterEuphoria = new CharacterStats(2.2f, .45f, 4f, 1.5f, 3f),
        euphoriaSkyColor = new Color(1f, .74f, .05f),
        euphoriaExposure = 1f,
        afterSkyColor = new Color(.2f, .2f, .2f),
        afterExposure = 1f
    };

    [Header("Level 5")]
    [SerializeField] private LevelSettings level5 = new LevelSettings
    {
        duration = 2f,
        characterTransitionTime = 1f,
        skyTransitionTime = 1.6f,
        duringEuphoria = new CharacterStats(2.4f, .5f, 4.4f, 1.5f, 3f),
        afterEuphoria = new CharacterStats(1.3f, .3f, 2.5f, 1.8f, 3.6f),
        euphoriaSkyColor = new Color(1f, .7f, 0f),
        euphoriaExposure = 1f,
        afterSkyColor = Color.black,
        afterExposure = 0f
    };

    /// <summary>
    /// Invoked from Update at most once, because fifthEventSent blocks repeats while Level stays 5.
    /// </summary>
    [Header("Called after fifth timer AND outgoing transitions")]
    [SerializeField] private UnityEvent onFifthEffectSettled = new UnityEvent();

    /// <summary>
    /// Starts at 0, then goes from 1 up to 5; nothing in this class lowers it.
    /// </summary>
    public int Level { get; private set; }
    public bool IsEuphoriaActive { get; private set; }
    /// <summary>
    /// Counts down only while IsEuphoriaActive; it is floored at 0.01 when set, so even a tiny
    /// duration ends through Update.
    /// </summary>
    public float RemainingTime { get; private set; }

    /// <summary>
    /// Update does nothing until EnsureInitialized has read the character's stats.
    /// </summary>
    private bool initialized;
    private bool fifthEventSent;
    /// <summary>
    /// Stays true while the stats curve or the sky curve still has time left.
    /// </summary>
    private bool transitioning;
    private LevelSettings currentProfile;

    /// <summary>
    /// current* hold the last applied values, from* the snapshot taken in BeginTransition, and
    /// target* the values being eased toward; because each start copies current, an interrupted
    /// transition continues from where it stood.
    /// </summary>
    private CharacterStats currentStats;
    private CharacterStats fromStats;
    private CharacterStats targetStats;

    private Color currentColor;
    private Color fromColor;
    private Color targetColor;
    private float currentExposure;
    private float fromExposure;
    private float targetExposure;

    private float transitionElapsed;
    private float statsDuration;
    private float skyDuration;

    /// <summary>
    /// runtimeSkybox is the copy that ApplySkybox edits; originalSkybox is put back in OnDestroy.
    /// </summary>
    private Material originalSkybox;
    private Material runtimeSkybox;
    /// <summary>
    /// Null when no usable tint property was found, which makes ApplySkybox skip the color.
    /// </summary>
    private string colorProperty;
    private bool hasExposure;

    /// <summary>
    /// The skybox is prepared before any Start, so the current color and exposure already hold the
    /// material's values when the first transition snapshots them.
    /// </summary>
    private void Awake()
    {
        instance = this;
        PrepareSkybox();
    }

    private void Start()
    {
        EnsureInitialized();
    }

    /// <summary>
    /// Called from Start and again from UseDrop, so a drop arriving before Start still has a valid
    /// origin; with no character assigned it logs and disables the component, and later drops then
    /// return early.
    /// </summary>
    private bool EnsureInitialized()
    {
        if (initialized)
            return true;

        if (character == null)
        {
            Debug.LogError("EuphoriaController: assign Character.", this);
            enabled = false;
            return false;
        }

        // The character's present values become the origin of the first transition.
        currentStats = character.GetEuphoriaParameters();
        initialized = true;

        return true;
    }

    public void UseDrop()
    {
        if (!isActiveAndEnabled || !EnsureInitialized())
            return;

        // Once at level 5, further drops change nothing, so the timer is not restarted.
        if (Level >= 5)
            return;

        // For example, the first drop sets Level 1 and RemainingTime 10 and eases toward
        // level1.duringEuphoria; a drop during a running phase moves to the next level and
        // restarts the timer from the current eased state.
        Level++;
        currentProfile = GetProfile(Level);
        IsEuphoriaActive = true;
        RemainingTime = Mathf.Max(.01f, currentProfile.duration);

        BeginTransition(currentProfile, true);
        RefreshScene(Level);
    }

    [SerializeField] private GameObject[] LevelScene;
    /// <summary>
    /// Shows the element whose index equals Level and hides every other one, so element 0 is always
    /// hidden here; the shown one moves to the character's x and z but keeps its own height.
    /// </summary>
    void RefreshScene(int num)
    {
        for(int i = 0; i < LevelScene.Length; i++)
        {
            if (i == num)
            {
                LevelScene[i].SetActive(true);
                LevelScene[i].transform.position = new Vector3(character.transform.position.x
                    , LevelScene[i].transform.position.y, character.transform.position.z);
            }
            else
            {
                LevelScene[i].SetActive(false);
            }
                
        }
    }

    /// <summary>
    /// Any value other than 1 to 4 maps to level5; UseDrop passes only 1 to 5.
    /// </summary>
    private LevelSettings GetProfile(int level)
    {
        switch (level)
        {
            case 1: return level1;
            case 2: return level2;
            case 3: return level3;
            case 4: return level4;
            default: return level5;
        }
    }

    private void Update()
    {
        if (!initialized)
            return;

        var dt = Time.deltaTime;

        if (IsEuphoriaActive)
        {
            // Only the part of the delta still covered by the timer feeds the incoming transition.
            // For example, with 0.01 s left and a 0.03 s frame, 0.01 advances it, and the other
            // 0.02 goes to the outgoing transition started below, so no time is lost at the
            // switch.
            var part = Mathf.Min(dt, RemainingTime);
            AdvanceTransition(part);

            RemainingTime = Mathf.Max(0f, RemainingTime - part);
            dt = Mathf.Max(0f, dt - part);

            // The outgoing transition toward afterEuphoria starts from wherever the incoming one
            // had reached.
            if (RemainingTime <= 0f)
            {
                IsEuphoriaActive = false;
                BeginTransition(currentProfile, false);
            }
        }

        // This also advances the after-transition in the frame the timer expired and in frames
        // between drops.
        if (!IsEuphoriaActive)
            AdvanceTransition(dt);

        // The event waits until the level 5 timer has ended and both of its outgoing curves have
        // finished.
        if (Level == 5 && !IsEuphoriaActive && !transitioning && !fifthEventSent)
        {
            fifthEventSent = true;
            onFifthEffectSettled?.Invoke();
        }
    }

    /// <summary>
    /// With zero durations, the AdvanceTransition(0) call below makes Progress return 1, so the
    /// targets land at once and transitioning becomes false in the same call.
    /// </summary>
    private void BeginTransition(LevelSettings profile, bool active)
    {
        fromStats = currentStats;
        fromColor = currentColor;
        fromExposure = currentExposure;

        targetStats = active ? profile.duringEuphoria : profile.afterEuphoria;
        targetColor = active ? profile.euphoriaSkyColor : profile.afterSkyColor;
        targetExposure = Mathf.Max(0f, active ? profile.euphoriaExposure : profile.afterExposure);

        statsDuration = Mathf.Max(0f, profile.characterTransitionTime);
        skyDuration = Mathf.Max(0f, profile.skyTransitionTime);
        transitionElapsed = 0f;
        transitioning = true;

        AdvanceTransition(0f);
    }

    /// <summary>
    /// Both curves share one elapsed clock but have separate durations; for example, on level 1 at
    /// 0.6 s the stats are done while the sky sits at 0.5 of its 1.2 s.
    /// </summary>
    private void AdvanceTransition(float dt)
    {
        if (!transitioning)
            return;

        transitionElapsed += dt;

        var statsProgress = Progress(transitionElapsed, statsDuration);
        var skyProgress = Progress(transitionElapsed, skyDuration);

        currentStats = CharacterStats.Lerp(fromStats, targetStats, statsProgress);
        currentColor = Color.Lerp(fromColor, targetColor, skyProgress);
        currentExposure = Mathf.Lerp(fromExposure, targetExposure, skyProgress);

        // Stats are pushed to the character on every step, including the last one.
        if (character != null)
            character.SetEuphoriaParameters(currentStats);

        ApplySkybox();

        // This stays true until the longer of the two durations has passed.
        transitioning = transitionElapsed < Mathf.Max(statsDuration, skyDuration);
    }

    /// <summary>
    /// A duration of zero or less means jump straight to the target; otherwise SmoothStep bends the
    /// clamped linear fraction into an ease-in-out, so 0.25 becomes 0.15625.
    /// </summary>
    private static float Progress(float elapsed, float duration)
    {
        if (duration <= 0f)
            return 1f;

        return Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(elapsed / duration));
    }

    private void PrepareSkybox()
    {
        // White and exposure 1 remain the transition origin when no skybox or matching property
        // exists.
        currentColor = Color.white;
        currentExposure = 1f;

        originalSkybox = RenderSettings.skybox;

        if (originalSkybox == null)
        {
            Debug.LogWarning("EuphoriaController: no skybox material.", this);
            return;
        }

        // A copy is assigned to RenderSettings, so the edits do not change the shared skybox
        // asset.
        runtimeSkybox = new Material(originalSkybox)
        {
            name = originalSkybox.name + " (Euphoria Runtime)"
        };

        RenderSettings.skybox = runtimeSkybox;

        // An explicit name overrides detection; if the material lacks it, colorProperty stays null
        // and only the warning follows.
        if (!string.IsNullOrEmpty(skyColorProperty))
        {
            if (runtimeSkybox.HasProperty(skyColorProperty))
                colorProperty = skyColorProperty;
        }
        else if (runtimeSkybox.HasProperty("_Tint"))
            colorProperty = "_Tint";
        else if (runtimeSkybox.HasProperty("_SkyTint"))
            colorProperty = "_SkyTint";

        if (colorProperty != null)
            currentColor = runtimeSkybox.GetColor(colorProperty);
        else
            Debug.LogWarning("EuphoriaController: set a valid Sky Color Property.", this);

        hasExposure = !string.IsNullOrEmpty(skyExposureProperty)
            && runtimeSkybox.HasProperty(skyExposureProperty);

        if (hasExposure)
            currentExposure = runtimeSkybox.GetFloat(skyExposureProperty);
        else
            Debug.LogWarning("EuphoriaController: no exposure property; only the tint will change. Full black depends on the shader.", this);
    }

    /// <summary>
    /// Writes only the properties PrepareSkybox found.
    /// </summary>
    private void ApplySkybox()
    {
        if (runtimeSkybox == null)
            return;

        if (colorProperty != null)
            runtimeSkybox.SetColor(colorProperty, currentColor);

        if (hasExposure)
            runtimeSkybox.SetFloat(skyExposureProperty, currentExposure);
    }

    /// <summary>
    /// Puts the original skybox back only if nothing else replaced the runtime copy meanwhile, then
    /// frees that copy.
    /// </summary>
    private void OnDestroy()
    {
        if (runtimeSkybox == null)
            return;

        if (RenderSettings.skybox == runtimeSkybox)
            RenderSettings.skybox = originalSkybox;

        Destroy(runtimeSkybox);
    }
}
