/*
 * Shows a tooltip over a hovered or touched game object, listing its name, its resource costs and
 * gains, and the first reason the action cannot be done. Setting Target schedules Show, which
 * calls Prepare to fill the labels and resource frames, measure them and size the green or red
 * background. Update then follows the target each frame, converting its world position into GUI
 * camera units and keeping the tooltip inside the screen. Game events re-run Prepare while a
 * target is set. All cost and gain values share one 21-slot array, where a value below zero is
 * shown as a cost and a value above zero as a gain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CostTooltip : MonoBehaviour {
    /// <summary>
    /// Width and height of one resource icon cell; it sets the spacing of each cost and gain row.
    /// </summary>
    private static Vector2 ResourceFrameSize = new Vector2(40f, 50f);

    //Vertical offset beneath target
    private static float VerticalOffset = 45f;

    //Choosable level tooltip properties.
    private static float ChoosableLowerHalfVerticalOffset = 150f;
    /// <summary>
    /// Negative, so with the lower-half offset this places the tooltip above or below the target on
    /// choosable levels.
    /// </summary>
    private static float ChoosableUpperHalfVerticalOffset = -150f;
    /// <summary>
    /// Recomputed each Update as 384 divided by the main camera's orthographic size, so the
    /// choosable offsets scale with zoom.
    /// </summary>
    private static float ChoosableOffsetRatio = 1f;

    public GameObject m_BackgroundGreenPrefab;
    public GameObject m_BackgroundRedPrefab;
    public GameObject m_ResourcePrefab;

    private TMPro.TextMeshPro m_Title;
    private TMPro.TextMeshPro m_Cost;
    private TMPro.TextMeshPro m_Gain;
    private TMPro.TextMeshPro m_Problem;

    private GameObject m_BackgroundGreen;
    private GameObject m_BackgroundRed;

    private bool m_NoResources;
    private bool m_MaxTnt;
    private bool m_MaxOxygen;

    private ObjectBase m_Target;
    private bool m_Shown;

    private Camera m_MainCamera;
    private Camera m_GuiCamera;

    //Fix while the items are not in one resource array.
    private int m_TntIdx;
    private int m_OxygenIdx;
    private float m_FadeInTime = 0.2f;
    public bool IsVisible {
        get { return m_Shown; }
    }

    /// <summary>
    /// One slot per resource index: human resource types first, then resources from
    /// ResourceType.Stones, then special resources from ResourceType.Water.
    /// </summary>
    private int[] m_Costs = new int[ResourceCount];

    /// <summary>
    /// One icon frame per resource index, parented under the cost label and shown only for slots
    /// that have a cost.
    /// </summary>
    private GuiBehavior[] m_CostFrames = new GuiBehavior[ResourceCount];
    private GuiBehavior[] m_GainFrames = new GuiBehavior[ResourceCount];

    /// <summary>
    /// These spacing fields are static, so the language setup in Awake changes them for every
    /// instance and the change lasts.
    /// </summary>
    private static float MarginLeft = 0f;
    private static float MarginTop = 0f;
    private static float MarginRight = 0f;
    private static float MarginBottom = 0f; 
    private static float Space = 25f;
    private static float CostAndGainOffset = 2f;
    private static float ProblemOffset = -4f;

    /// <summary>
    /// Sprite frame for each resource index; it must have ResourceCount (21) entries, because Awake
    /// reads it for every frame.
    /// </summary>
    private int[] m_FrameMap = new int[]{ 0, 5, 6, 7, 8, 11, 12, 15, 16, 18, 0, 1, 2, 3, 9, 4, 10, 9, 13, 14, 17 };
    private static int ResourceCount = 21;

    public ObjectBase Target {
        get { return m_Target; }
        set {
            m_Target = value;

            // Setting a target does not show the tooltip at once: Show runs from a zero-delay
            // Invoke.
            if (value != null) {
                //When messages are enabled and touch_ended don't show messages
                if (Input.touchCount > 0) {
                    // A touch still at the spot recorded when the target was last cleared is
                    // treated as the same tap, so the tooltip is not shown again; the target stays
                    // assigned anyway.
                    if (m_LastTouch.position == Input.GetTouch(0).position) {
                        return;
                    }
                }
                
                //cancel invokes to prevent calling the method 2 times on PC
                if (IsInvoking("Show")) {
                    CancelInvoke("Show");
                }
                Invoke("SetTouch", 0.75f); //Wait for ~45-50 frames
                
                // Any pending Show was cancelled above, so this leaves exactly one queued.
                Invoke("Show", 0f);
            } else {
                if (Input.touchCount > 0) {
                    // Stores the touch for the same-position check above.
                    m_LastTouch = Input.GetTouch(0);
                }
                if (IsInvoking("Show")) {
                    CancelInvoke("Show");
                }
                ShowComponents(false);
            }
        }
    }

    private Touch m_LastTouch;
    public bool m_FromTouch;

    public void SetTouch() {
        m_FromTouch = true;
    }

    void Show() {
        // Show does nothing if the target was cleared before the invoke fired, or if the tooltip
        // is already up.
        if (m_Target == null || m_Shown) return;
        Prepare(m_Target);
        ShowComponents(true);
    }

    private void ShowComponents(bool isTrue) {
        // Calls that would not change the state are ignored, which prevents a second fade from
        // starting.
        if (isTrue == m_Shown) return;
        if (isTrue) {
            Utils.LeanFadeFromWithCancels(gameObject, 0f, m_FadeInTime, 0f, true, true, LeanTweenType.linear);
        } else {
            // Hiding is a near-instant fade followed by making the whole hierarchy invisible.
            Utils.LeanFadeToWithCancels(gameObject, 0f, 0.001f, true, true, LeanTweenType.linear);
            Utils.SetVisibleRecursively(gameObject, false);
        }
        m_Shown = isTrue;
    }

    void Awake() {
        SetupLangSpecificSpacing();

        // Marked as shown so the ShowComponents(false) call in Start is not skipped and actually
        // hides the new tooltip.
        m_Shown = true;

        m_MainCamera = Camera.main;
        m_GuiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();

        m_BackgroundGreen = Instantiate(m_BackgroundGreenPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        m_BackgroundGreen.transform.parent = gameObject.transform;

        m_BackgroundRed = Instantiate(m_BackgroundRedPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        m_BackgroundRed.transform.parent = gameObject.transform;

        foreach (Transform t in transform) {
            switch (t.name) {
                case "title":
                    m_Title = t.GetComponent<TMPro.TextMeshPro>();
                    break;
                case "cost":
                    m_Cost = t.GetComponent<TMPro.TextMeshPro>();
                    break;
                case "gain":
                    m_Gain = t.GetComponent<TMPro.TextMeshPro>();
                    break;
                case "problem":
                    m_Problem = t.GetComponent<TMPro.TextMeshPro>();
                    break;
            }
        }

        // Each frame starts hidden; PrepareCosts and PrepareGains show and position the ones in
        // use.
        for (int i = 0; i < m_CostFrames.Length; ++i) {
            GameObject resource = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            resource.transform.parent = m_Cost.transform;
            Utils.SetVisible(resource, false);

            m_CostFrames[i] = resource.GetComponent<GuiBehavior>();
            m_CostFrames[i].FrameGlobal = m_FrameMap[i];
        }

        for (int i = 0; i < m_GainFrames.Length; ++i) {
            GameObject resource = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            resource.transform.parent = m_Gain.transform;
            Utils.SetVisible(resource, false);

            m_GainFrames[i] = resource.GetComponent<GuiBehavior>();
            m_GainFrames[i].FrameGlobal = m_FrameMap[i];
        }

        m_Title.text = "Object Name";
        m_Cost.text = Singleton<LangManager>.Instance.GetText("cost");
        m_Gain.text = Singleton<LangManager>.Instance.GetText("gain");
        m_Problem.text = string.Empty;

        EventManager em = Singleton<EventManager>.Instance;

        // Each of these events rebuilds the content of the current target, so costs and
        // affordability colours stay current.
        em.Bind(GameEvent.ObjectActionFinish, this, (obj) => { UpdateInternal(); });
        em.Bind(GameEvent.ResourceChanged, this, (obj) => { UpdateInternal(); });
        em.Bind(GameEvent.BonusHalfPrice, this, (obj) => { UpdateInternal(); });

        m_TntIdx = 19;
        m_OxygenIdx = 20;
    }

    void Start() {
        ShowComponents(false);
    }

    /// <summary>
    /// The manager may already be gone during teardown, hence the check before unbinding.
    /// </summary>
    void OnDestroy() {
        if (Singleton<EventManager>.Instance) {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    void UpdateInternal() {
        if (m_Target == null) return;
        // Chained targets are not rebuilt while the tooltip is visible.
        if (m_Target.Chained && m_Shown) return;
        Prepare(m_Target);
    }

    void Update() {
        if (m_Target != null) {
            // Converts the target's offset from the main camera into GUI camera units by the ratio
            // of orthographic sizes, e.g. 2 world units with sizes 10 and 384 gives 76.8.
            Vector2 pixelPosition = new Vector2((m_Target.transform.position.x - m_MainCamera.transform.position.x) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize,
                                                                     (m_Target.transform.position.y - m_MainCamera.transform.position.y) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize);
            // Matches the background Prepare made visible: green when there is no problem text,
            // red otherwise.
            GuiResizable guiBg = m_Problem.text == string.Empty ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>();

            // Default placement: above the target by half the background height, half
            // VerticalOffset and a sixth of the target's width.
            float newY = pixelPosition.y + guiBg.PixelSize.y * 0.5f + VerticalOffset / 2f + m_Target.Size.x / 6f;
            ChoosableOffsetRatio = 384f / Camera.main.orthographicSize;
            //If there is a target and the tooltip is set for this specific target (= to avoid other objectbase target overriding the choosable position
            if (IngameMenu.Instance.ChoiceMenu.Target != null) {
                if (m_Target == IngameMenu.Instance.ChoiceMenu.Target || m_Target.name.Contains("NicoleBoatDynamic")) {
                    int levelIndex = IngameMenu.Instance.ChoiceMenu.TargetLevel;
                    int screenPosition = IngameMenu.Instance.ChoiceMenu.TargetScreenPosition;
                    //Special Choosable Level => 2 Trigger Points

                    //Lower part 
                    if (levelIndex == 3) {
                        if (screenPosition == 0) {
                            newY = pixelPosition.y + guiBg.PixelSize.y * 0.5f + ChoosableLowerHalfVerticalOffset / 2f * ChoosableOffsetRatio + m_Target.Size.x / 6f;
                        }  
                        else {
                            newY = pixelPosition.y - guiBg.PixelSize.y * 0.5f + ChoosableUpperHalfVerticalOffset / 2f * ChoosableOffsetRatio + m_Target.Size.x / 6f;
                        }
                    }
                    //Other Choosable Level => The first element at the bottom
                    else if (levelIndex > 3) {
                        if (screenPosition == 0) {
                            newY = pixelPosition.y + guiBg.PixelSize.y * 0.5f + ChoosableLowerHalfVerticalOffset / 2f * ChoosableOffsetRatio + m_Target.Size.x / 6f;
                        } else {
                            // Levels above 3 push the upper-half case further, -150/1.4 is about
                            // -107 instead of -75, times the ratio.
                            newY = pixelPosition.y - guiBg.PixelSize.y * 0.5f + ChoosableUpperHalfVerticalOffset / 1.4f * ChoosableOffsetRatio + m_Target.Size.x / 6f;
                        }
                    }
                }
            }
            
            // When the top edge would pass the top of the GUI view, the tooltip is moved below the
            // target instead.
            if (newY + guiBg.PixelSize.y * 0.5f > m_GuiCamera.orthographicSize) {
                newY = pixelPosition.y - guiBg.PixelSize.y * 0.5f - VerticalOffset / 2f - m_Target.Size.x / 6f;
            }

            var xPos = pixelPosition.x + guiBg.PixelSize.x * 0.5f;
            // Shifts left by the amount the right edge passes the view's half width, e.g. aspect
            // 1.5 and size 384 give 576, and a right edge of 600 gives a shift of -24.
            if (xPos > m_GuiCamera.aspect * m_GuiCamera.orthographicSize) {
                xPos = -1f * 	(pixelPosition.x + guiBg.PixelSize.x * 0.5f - m_GuiCamera.aspect * m_GuiCamera.orthographicSize);
            } else {
                xPos = 0f;
            }   

            var xPosLeft = pixelPosition.x - guiBg.PixelSize.x * 0.5f - 10;
            // Same for the left edge; the check adds a 10-unit margin, but the shift does not.
            if (xPosLeft < -m_GuiCamera.aspect * m_GuiCamera.orthographicSize) {
                xPosLeft = -1f * 	(pixelPosition.x - guiBg.PixelSize.x * 0.5f + m_GuiCamera.aspect * m_GuiCamera.orthographicSize);
            } else {
                xPosLeft = 0f;
            }   
            
            transform.position = new Vector3(pixelPosition.x + xPos + xPosLeft, newY, transform.position.z);

            if (!m_Target.isDead()) {
                Target = null;
            }
        } 
        else if (IsVisible) {
            ShowComponents(false);
        }

            // Hides whenever no target is set, including when the branch above just cleared it.
            if (Target == null) {
                ShowComponents(false);
            }
    }

    void Prepare(ObjectBase obj) {
        // Flags and costs are reset first, so a rebuild never keeps stale values, even if the
        // early returns below leave the labels unchanged.
        m_NoResources = false;
        m_MaxTnt = false;
        m_MaxOxygen = false;

        for (int i = 0; i < m_Costs.Length; ++i) {
            m_Costs[i] = 0;
        }

        LevelObject lo = obj.GetComponent<LevelObject>();
        if (lo == null) return;
        BalanceManager.ObjectData od = lo.Balance;
        if (od == null) return;


        Dictionary<HumanResourceType, int> hr = obj.getCreatureTypesList();
        foreach (var creature in hr) {
            // Creature requirements are stored negated, so they count as costs.
            m_Costs[(int) creature.Key] = -creature.Value;
        }

        int[] costs = obj.getObjectCosts();
        for (var i = 0; i < costs.Length; i++)
        {
            m_Costs[(int) ResourceType.Stones + i] = costs[i];
        }

        int[] specialCosts = obj.getObjectSpecialCosts();
        for (int i = 0; i < specialCosts.Length; i++) {
            m_Costs[(int) ResourceType.Water + i] = specialCosts[i];
        }

        // Problems are checked in priority order and only the first match is kept; resource
        // shortfalls are added later, and only if none of these matched.
        string problem = string.Empty;
        if (!obj.hasEnoughHumanResorces()) {
            problem = "noActors";
        } else if (!obj.IsReachable && !obj.AllowActionWhenNotReachable) {
            problem = "noAccess";
        } else if (od.SpecialTag == "cantOpen") {
            problem = "cantOpen";
        } else if (m_Target is PowerUpStand) {
            if (!((PowerUpStand) m_Target).isStandBuilt()) {
                problem = "NoManaStand";
            }
        } else if (m_Target.GetComponent<NicoleBoat>() != null && m_Target.SetIndicatorRed) {
            problem = "UnloadSailboat";
        }

        Vector2 size = new Vector2(0, 0);
        m_Title.text = Singleton<LangManager>.Instance.GetText(lo.Balance.BaseId + "Name");
        m_Title.renderer.enabled = true;
        m_Title.ForceMeshUpdate();
        size.x = Mathf.Max(size.x, m_Title.renderer.bounds.extents.x * 2);
        size.y += m_Title.renderer.bounds.extents.y * 2;

        // A label is shown only when at least one slot has the matching sign.
        m_Cost.renderer.enabled = m_Costs.Count(x => x < 0) > 0;
        m_Gain.renderer.enabled = m_Costs.Count(x => x > 0) > 0;
        // The gap between cost and gain columns applies only when both are visible.
        float space = m_Cost.renderer.enabled && m_Gain.renderer.enabled ? Space : 0;
        Vector2 costSize = PrepareCosts(m_Costs, obj);
        Vector2 gainSize = PrepareGains(m_Costs);
        m_Cost.ForceMeshUpdate();
        m_Gain.ForceMeshUpdate();
        // Width is the largest of the title, the two label texts with the gap, and the two icon
        // rows with the gap; height adds up the rows.
        size.x = Mathf.Max(size.x, m_Cost.renderer.bounds.extents.x * 2 + space + m_Gain.renderer.bounds.extents.x * 2);
        size.x = Mathf.Max(size.x, costSize.x + space + gainSize.x);

        if (m_Cost.renderer.enabled || m_Gain.renderer.enabled) {
            size.y += Mathf.Max(m_Cost.renderer.bounds.extents.y * 2, m_Gain.renderer.bounds.extents.y * 2);
            size.y += Mathf.Max(costSize.y, gainSize.y);
        }

        // These flags were set by PrepareCosts above, so they must be read after it runs.
        if (problem == string.Empty && m_NoResources) {
            problem = "noMana";
        }

        if (problem == string.Empty && m_MaxTnt) {
            problem = "MaximumTNT";
        }

        if (problem == string.Empty && m_MaxOxygen) {
            problem = "MaximumO2";
        }

        if (problem != string.Empty) {
            m_Problem.text = Singleton<LangManager>.Instance.GetText("problem" + problem);
            m_Problem.ForceMeshUpdate();
            size.x = Mathf.Max(size.x, m_Problem.renderer.bounds.extents.x * 2);
            size.y += m_Problem.renderer.bounds.extents.y * 2;
        } else {
            m_Problem.text = string.Empty;
            m_Problem.ForceMeshUpdate();
        }

        // Layout starts from the top edge of the content box, centred on the tooltip, and moves
        // down row by row.
        Vector2 top = new Vector2(gameObject.transform.position.x + MarginLeft * 0.5f - MarginRight * 0.5f, gameObject.transform.position.y + size.y * 0.5f - MarginTop * 0.5f + MarginBottom * 0.5f);
        top.y -= m_Title.renderer.bounds.extents.y;
        m_Title.transform.position = new Vector3(top.x, top.y + 5f, m_Title.transform.position.z);
        top.y -= m_Title.renderer.bounds.extents.y + m_Cost.renderer.bounds.extents.y + CostAndGainOffset;
        // Each column is offset by half of the other column plus half the gap, so both together
        // sit centred.
        m_Cost.transform.position = new Vector3(top.x - gainSize.x * 0.5f - space * 0.5f, top.y, m_Cost.transform.position.z);
        m_Gain.transform.position = new Vector3(top.x + costSize.x * 0.5f + space * 0.5f, top.y, m_Gain.transform.position.z);
        if (m_Cost.renderer.enabled || m_Gain.renderer.enabled) {
            top.y -= costSize.y + m_Cost.renderer.bounds.extents.y + m_Problem.renderer.bounds.extents.y;
        } else {
            // Without cost or gain rows, the title is moved down to sit in the smaller box.
            m_Title.transform.position -= new Vector3(0, 7, 0);
        }
        m_Problem.transform.position = new Vector3(top.x, top.y + ProblemOffset, m_Title.transform.position.z);
        top.y -= m_Cost.renderer.bounds.extents.y;

        Utils.SetVisible(m_Problem.gameObject, m_Problem.text != string.Empty);
        Utils.SetVisible(m_BackgroundGreen, m_Problem.text == string.Empty);
        Utils.SetVisible(m_BackgroundRed, m_Problem.text != string.Empty);
        GuiResizable gui = m_Problem.text == string.Empty ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>();
        // Only the visible background is resized; margins are added to the measured content size.
        gui.PixelSize = new Vector2((size.x + MarginLeft + MarginRight), size.y + MarginTop + MarginBottom);
    }

    Vector2 PrepareCosts(int[] values, ObjectBase obj) {
        // Row width comes from the number of costs, so icons can be centred before the loop places
        // them.
        int count = values.Count(x => x < 0);
        float sizeX = ResourceFrameSize.x * count;
        int j = 0;

        for (int i = 0; i < m_CostFrames.Length; ++i) {
            GuiBehavior frame = m_CostFrames[i];
            // Every frame is hidden first; only slots with a cost are shown again below.
            Utils.SetVisible(frame.gameObject, false);

            if (i == m_TntIdx && GameWorld.Instance.Demostand != null) {
                //Check if current tnt count is not more than can be handled by the current stand level
                if (!GameWorld.Instance.Demostand.CheckStandTNTCount(values[m_TntIdx], false)) {
                    frame.TMProLabel.color = new Color(1, 0.2f, 0.2f, frame.TMProLabel.color.a);
                    m_MaxTnt = true;
                } else {
                    frame.TMProLabel.color = new Color(1, 1f, 0.4f, frame.TMProLabel.color.a);
                }
            }
            
            if (i == m_OxygenIdx && GameWorld.Instance.DiverStand != null) {
                //Check if current oxygen count is not more than can be handled by the current stand level
                if (!GameWorld.Instance.DiverStand.CheckStandOxygenCount(values[m_OxygenIdx], false)) {
                    frame.TMProLabel.color = new Color(1, 0.2f, 0.2f, frame.TMProLabel.color.a);
                    m_MaxOxygen = true;
                } else {
                    frame.TMProLabel.color = new Color(1, 1f, 0.4f, frame.TMProLabel.color.a);
                }
            }

            // Non-cost slots are skipped only after the TNT and oxygen colour checks, so those
            // frames are recoloured even when hidden.
            if (values[i] >= 0) continue;
            if (frame.transform.parent == null) continue;
            Vector3 parentPosition = frame.transform.parent.transform.position;

            // Unaffordable costs turn red and raise the noMana problem in Prepare.
            if (!CheckResource(i, -values[i])) {
                frame.TMProLabel.color = new Color(1, 0.2f, 0.2f, frame.TMProLabel.color.a);
                m_NoResources = true;
            } else {
                frame.TMProLabel.color = new Color(1, 1f, 0.4f, frame.TMProLabel.color.a);
            }

            if (i == (int)ResourceType.Water) {
                // Water is shown as the amount the object has over the amount it needs.
                frame.TMProLabel.text = obj.HasWater + "/" + (-values[i]).ToString();
            } else if (i == (int)ResourceType.Time) {
                frame.TMProLabel.text = Utils.TimeToString(Convert.ToSingle(-values[i]));
            } else {
                frame.TMProLabel.text = (-values[i]).ToString();
            }
            
            // Centres the row under the label, e.g. with 3 costs sizeX is 120 and the icons land
            // at -40, 0 and +40.
            frame.transform.position = new Vector3(parentPosition.x - (sizeX - ResourceFrameSize.x) * 0.5f + j * ResourceFrameSize.x, 
                                                   parentPosition.y - ResourceFrameSize.y * 0.5f, 
                                                   parentPosition.z);
            Utils.SetVisible(frame.gameObject, true);
            ++j;
        }

        return new Vector2(sizeX, ResourceFrameSize.y);
    }

    Vector2 PrepareGains(int[] values) {
        int count = values.Count(x => x > 0);
        float sizeX = ResourceFrameSize.x * count;
        int j = 0;
        for (int i = 0; i < m_GainFrames.Length; ++i) {
            GuiBehavior frame = m_GainFrames[i];
            Utils.SetVisible(frame.gameObject, false);

            if (values[i] <= 0) continue;
            if (frame.transform.parent == null) continue;
            Vector3 parentPosition = frame.transform.parent.transform.position;

            if (i == (int)ResourceType.Time) {
                frame.TMProLabel.text = "+" + Utils.TimeToString(Convert.ToSingle(values[i]));
            } else if (BonusMenu.AddOneRes && i < (int)ResourceType.Water) {
                frame.TMProLabel.text = "+" + (values[i] + 1).ToString();
            } else if (BonusMenu.DoubleCoins && i == (int)ResourceType.Coin) {
                frame.TMProLabel.text = "+" + (values[i]*2).ToString();
            } else {
                frame.TMProLabel.text = "+" + values[i].ToString();
            }

            frame.transform.position = new Vector3(parentPosition.x - (sizeX - ResourceFrameSize.x) * 0.5f + j * ResourceFrameSize.x,
                                                   parentPosition.y - ResourceFrameSize.y * 0.5f,
                                                   parentPosition.z);
            Utils.SetVisible(frame.gameObject, true);
            ++j;
        }

        return new Vector2(sizeX, ResourceFrameSize.y);

    }

    /// <summary>
    /// Maps a shared-array index back to its resource kind; indices outside the known ranges count
    /// as affordable.
    /// </summary>
    public bool CheckResource(int index, int amount) {
        ResourceManager rm = Singleton<ResourceManager>.Instance;
        if(index >= (int)HumanResourceType.YndikatLeader && index < (int)ResourceType.Stones) {
            return rm.CheckHumanResource((HumanResourceType)(index), amount);
        } else if (index >= (int)ResourceType.Stones && index < (int)ResourceType.Water) {
            // Resource indices are shifted so that Stones becomes 0 for the ResourceManager call.
            return rm.CheckResource((ResourceType)index - (int)ResourceType.Stones, amount);
        } else if (index == m_TntIdx) {
            return amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Tnt);
        } else if (index == m_OxygenIdx) {
            return amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Oxygen);
        } 
        return true;
    }

    private void ForceTMProLabelsMeshUpdate() {
        m_Title.ForceMeshUpdate();
        m_Cost.ForceMeshUpdate();
        m_Gain.ForceMeshUpdate();
        m_Problem.ForceMeshUpdate();
    }

    /// <summary>
    /// Gives wider column spacing and side margins for languages with longer words; any language
    /// not listed keeps the defaults.
    /// </summary>
    private void SetupLangSpecificSpacing() {
        if (Singleton<LangManager>.Instance.IsSpanish) {
            Space = 50f;
            MarginLeft = 5f;
            MarginRight = 5f;
        } else if (Singleton<LangManager>.Instance.IsGerman) {
            Space = 50f;
            MarginLeft = 5f;
            MarginRight = 5f;
        } else if (Singleton<LangManager>.Instance.IsRussian) {
            Space = 35f;
            MarginLeft = 5f;
            MarginRight = 5f;
        } else if (Singleton<LangManager>.Instance.IsPortuguese) {
            Space = 40f;
            MarginLeft = 5f;
            MarginRight = 5f;
        }  else if (Singleton<LangManager>.Instance.IsItalian) {
            Space = 36f;
            MarginLeft = 5f;
            MarginRight = 5f;
        } else if (Singleton<LangManager>.Instance.IsJapanese) {
            Space = 40f;
            MarginLeft = 5f;
        } else if (Singleton<LangManager>.Instance.IsPolish) {
            Space = 40f;
        } else if (Singleton<LangManager>.Instance.IsFrench) {
            Space = 36f;
        }
    }
}
