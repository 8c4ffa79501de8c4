/*
 * Runs the vehicle editor and its test drive. It holds the lists of anchors, joints, wheels and
 * rockets. While the game is off, Update passes each press to AnchorBuilder, and every Process it
 * returns goes into LastProcesses for Undo. Go frees the parts' constraints and starts the
 * simulation, while Restart puts every part back at its start position and returns to build mode.
 * Every frame the cost is added up into GameManager.Budget, and damage of 100 or more fades out
 * and restarts. Start calls Initialize, which must run before Update and OnGUI rely on Builder and
 * LastProcesses.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Assets.Scripts;

public class BuildingHandler : MonoBehaviour, IBuildingHandler
{
    private AudioSource SoundSource;

    private GameObject _selection;

    // Public variables:
    public Renderer BuildAreaRenderer;
    /// <summary>
    /// This is a world-space rectangle built in Initialize from the build area renderer's bounds;
    /// IsFreeArea tests points against it.
    /// </summary>
    public Rect buildArea;
    public Transform SelectionMark;
    public GameObject MassObj;
    public AudioClip TrashSound, TapSound, BuildSound;

    /// <summary>
    /// Gets or sets type of action that is gonna be done.
    /// </summary>
    public ActionType Action
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets material used for building. Note: material only affects the next unit mass calculation.
    /// </summary>
    public JointMaterial JMaterial
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the selected anchor on which the tool will be used.
    /// </summary>
    public GameObject SelectedAnchor
    {
        get { return _selection; }
        // The selection mark is refreshed only when the value really changes; to recolour it for
        // the same anchor, call UpdateSelectionMark directly.
        set { if (_selection != value) { _selection = value; UpdateSelectionMark(); } }
    }

    /// <summary>
    /// Gets or sets all anchor game objects.
    /// </summary>
    public List<GameObject> Anchors = new List<GameObject>();

    /// <summary>
    /// Insted of checking every joint, lets get all joints into one list. Nothing is directly referenced with this list.
    /// </summary>
    public List<BaseJoint> AllJoints = new List<BaseJoint>();

    /// <summary>
    /// Gets or sets all wheel game objects.
    /// </summary>
    public List<GameObject> Wheels = new List<GameObject>();

    /// <summary>
    /// Gets or sets all wheel rocket objects.
    /// </summary>
    public List<GameObject> Rockets = new List<GameObject>();

    /// <summary>
    /// Gets all last done operations.<para />
    /// Used for Undo functionality.
    /// </summary>
    public List<Process> LastProcesses
    {
        get;
        set;
    }

    /// <summary>
    /// This is needed to change button names. (For Rocket and wheel) I think GUI is not good tool to do this but oh well...
    /// </summary>
    private BuildingMenu buildMenu;

    private GameInfoUI infoUI;

    private AnchorBuilder Builder;

    private void OnGUI()
    {
        // A higher GUI.depth draws behind GUI with a lower depth.
        GUI.depth = 10;

        // The menu is built once, with the screen size at the first OnGUI call.
        if (buildMenu == null) { buildMenu = new BuildingMenu(Screen.width, Screen.height, this); }
        if (infoUI == null) { infoUI = new GameInfoUI(); }
        // The last argument is true when at least one wheel is motored.
        infoUI.DoUI(GameManager.Instance.Budget, GameManager.Instance.Damage, Wheels.Where(w => w.GetComponent<Wheel>().IsMotored).FirstOrDefault() != null);
        buildMenu.DoMenu();
    }

    void Start()
    {
        SoundSource = GetComponent<AudioSource>();
        Initialize();
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Initialize()
    {
        LastProcesses = new List<Process>();
        Builder = new AnchorBuilder(this);
        Action = Assets.Scripts.ActionType.Anchor;
        // The chassis start position must be captured before the preset anchors are placed
        // relative to it.
        _loadStartPos = MassObj.transform.position;
        foreach (GameObject a in Anchors)
        {
            Vector2 anchor = a.GetComponent<HingeJoint2D>().connectedAnchor;
            // Each preset anchor is placed at the chassis start plus its hinge's connectedAnchor.
            // A chassis at (2,1) with offset (0.5,-0.3) puts the anchor at (2.5,0.7).
            a.transform.position = _loadStartPos + new Vector3(anchor.x, anchor.y);

            a.GetComponent<Anchor>().startX = a.transform.position.x;
            a.GetComponent<Anchor>().startY = a.transform.position.y;

            // Build Area fixed anchors.
            a.GetComponent<Anchor>().IsFixed = true;
        }

        var fadeInOut = Camera.main.GetComponent<FadeInOut>();

        // The component is added when missing, so the FadeIn call below and later FadeOut calls
        // find it.
        if (fadeInOut == null) { Camera.main.gameObject.AddComponent<FadeInOut>(); }
        Camera.main.GetComponent<FadeInOut>().FadeIn(null);

        // Selectionmark and buildarea.
        buildArea = new Rect(BuildAreaRenderer.bounds.min.x, BuildAreaRenderer.bounds.min.y, BuildAreaRenderer.bounds.size.x, BuildAreaRenderer.bounds.size.y);

        // Restart resets the game state and the parts first; the saved stage is loaded last, so
        // its parts are added after the reset.
        Restart();
        UpdateSelectionMark();

        TryLoadStage();
    }

    // Update is called once per frame
    void Update()
    {
        bool onTap = false;
        bool mouseUp = false;

        if (InputManager.Instance.IsPressing())
        {
            // pressingTime counts frames held down. onTap is true only on the first pressed frame,
            // and mouseUp only on the first released frame after a press. A press held for three
            // frames gives onTap on frame 1 and mouseUp on frame 4.
            onTap = pressingTime == 0;
            pressingTime++;
        }
        else
        {
            onTap = false;
            mouseUp = pressingTime > 0;
            pressingTime = 0;
        }
        Vector2 mousePosition = InputManager.Instance.GetWorldPosition();

        // Motor wheels drive only while the game is on and the screen is pressed.
        foreach (GameObject w in Wheels.Where(w => w.GetComponent<Wheel>().IsMotored))
        {
            w.GetComponent<HingeJoint2D>().useMotor = GameManager.Instance.IsGameOn && InputManager.Instance.IsPressing();
        }

        if (GameManager.Instance.IsGameOn)
        {
            SelectionMark.GetComponent<Renderer>().enabled = false;

            if (GameManager.Instance.Damage >= 100)
            {
                // The Restart in the callback sets Damage back to 0 and switches off simulation
                // mode.
                Camera.main.GetComponent<FadeInOut>().FadeOut(() => { Restart(); Camera.main.GetComponent<FadeInOut>().FadeIn(null); });
            }
        }
        else
        {
            // The builder gets the pointer's world position plus the press edges, and any non-null
            // Process is kept for Undo.
            Process process = Builder.DoAction(mousePosition, InputManager.Instance.IsPressing(), onTap, mouseUp);
            if (process != null) { LastProcesses.Add(process); }
        }

        // The cost is recomputed every frame, in both build mode and simulation.
        UpdateCost();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // During simulation, Escape returns to build mode; in build mode it saves the layout
            // and fades to the stage menu.
            if (GameManager.Instance.IsGameOn) { Restart(); }
            else
            {
                GameManager.Instance.SavedData.SaveStage(this, GameManager.Instance.Stage, GameManager.Instance.Planet);
                Camera.main.GetComponent<FadeInOut>().FadeOut(() => { SceneManager.LoadScene("stageMenu"); });
            }
        }
    }

    /// <summary>
    /// Updates game's cost.
    /// </summary>
    private void UpdateCost()
    {
        // The cost is the sum of the joint costs, plus 200 per motored wheel or 60 per plain
        // wheel, plus 500 per rocket. Two joints costing 30 each, one motored wheel and one rocket
        // give 760. The cast to int drops any fraction.
        float cost = 0;

        foreach (BaseJoint a in this.AllJoints) { cost += a.Cost; }

        foreach (GameObject w in Wheels)
        {
            cost += w.GetComponent<Wheel>().IsMotored ? 200 : 60;
        }

        foreach (GameObject r in Rockets)
        {
            cost += 500; // rockets cost 500.
        }

        GameManager.Instance.Budget = (int)cost;
    }

    /// <summary>
    /// Simulates the building. Disables dragging and freezes joint connected bodies.
    /// </summary>
    public void Go()
    {
        // The layout is saved before the run starts, so the vehicle being tested is stored.
        GameManager.Instance.SavedData.SaveStage(this, GameManager.Instance.Stage, GameManager.Instance.Planet);
        GameManager.Instance.IsGameOn = true;
        GameManager.Instance.CantHurt = false;

        foreach (GameObject anchor in Anchors)
        {
            // Anchors only have their rotation frozen, while wheels and rockets lose all
            // constraints.
            anchor.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            anchor.GetComponent<Anchor>().CalculateStartRotations(this);
        }

        foreach (GameObject wheel in Wheels)
        {
            wheel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        }

        foreach(GameObject rocket in Rockets)
        {
            rocket.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        }

        BuildAreaRenderer.enabled = false;
        // The camera zooms out to size 7 for the run; Restart sets it back to 5.
        Camera.main.GetComponent<Camera2DFollow>().SetSize(7);
    }

    /// <summary>
    /// Clears the build ground.
    /// </summary>
    public void Clear()
    {
        // The loop runs backwards so RemoveAt doesn't shift entries not yet visited. Fixed anchors
        // are kept.
        for (int i = Anchors.Count - 1; i >= 0; i--)
        {
            if (!(Anchors[i].GetComponent<Anchor>().IsFixed))
            {
                Destroy(Anchors[i]);
                Anchors.RemoveAt(i);
            }
        }

        // Only each joint's component is destroyed, since the anchors at its ends are handled
        // above.
        foreach (BaseJoint a in AllJoints) { Destroy(a.joint); }
        AllJoints.Clear();

        foreach (GameObject w in Wheels) { Destroy(w); }
        foreach (GameObject r in Rockets) { Destroy(r); }

        Wheels.Clear();
        Rockets.Clear();

        // The history is emptied, because its entries pointed at the objects just destroyed.
        LastProcesses.Clear();
    }

    /// <summary>
    /// Undo latest process.
    /// </summary>
    public void Undo()
    {
        if (LastProcesses != null && LastProcesses.Count > 0)
        {
            // Only the newest Process is undone. An added anchor goes through DeleteAnchor, which
            // also removes the parts hinged to it and their history entries.
            Process last = LastProcesses.LastOrDefault();

            if (last.AddedJoint != null) { this.AllJoints.Remove(last.AddedJoint); Destroy(last.AddedJoint.joint); }
            if (last.AddedObject != null)
            {
                if (last.AddedObject.GetComponent<Rocket>() != null) { Rockets.Remove(last.AddedObject); Destroy(last.AddedObject); }
                if (last.AddedObject.GetComponent<Wheel>() != null) { Wheels.Remove(last.AddedObject); Destroy(last.AddedObject); }

                // Delete selected anchor. Also clears all joints. (Use this carefully!)
                if (last.AddedObject.GetComponent<Anchor>() != null) { DeleteAnchor(last.AddedObject); }
            }

            // This check is needed because DeleteAnchor may already have removed this entry.
            if (LastProcesses.Contains(last)) { LastProcesses.Remove(last); }
        }

        SelectedAnchor = null;
    }

    /// <summary>
    /// Deletes anchor gameobject. All connected joints to this anchor.
    /// </summary>
    /// <param name="anchor">Selected anchor.</param>
    public void DeleteAnchor(GameObject anchor)
    {
        // rocket:
        for (int i = Rockets.Count - 1; i >= 0; i--)
        {
            // If a rocket is hinged to this anchor, only that rocket and its history entry are
            // removed, and the method returns with the anchor still in place. A wheel is handled
            // the same way below.
            if (Rockets[i].GetComponent<HingeJoint2D>().connectedBody.gameObject == anchor)
            {
                Process process = GetFromLastProcesses(Rockets[i], null);
                if (process != null) { LastProcesses.Remove(process); }

                Destroy(Rockets[i]);
                Rockets.RemoveAt(i);
                return;
            }
        }

        // wheel:
        for (int i = Wheels.Count - 1; i >= 0; i--)
        {
            if (Wheels[i].GetComponent<HingeJoint2D>().connectedBody.gameObject == anchor)
            {
                Process process = GetFromLastProcesses(Wheels[i], null);
                if (process != null) { LastProcesses.Remove(process); }

                Destroy(Wheels[i]);
                Wheels.RemoveAt(i);
                return;
            }
        }

        // joint
        for (int i = AllJoints.Count - 1; i >= 0; i--)
        {
            // Every joint touching the anchor at either end is removed; the backward loop keeps
            // RemoveAt safe.
            if (AllJoints[i].a == anchor || AllJoints[i].b == anchor)
            {
                Process process = GetFromLastProcesses(null, AllJoints[i]);
                if (process != null) { LastProcesses.Remove(process); }

                Destroy(AllJoints[i].joint);
                AllJoints.RemoveAt(i);
            }
        }

        // Last of all, the anchor's own history entry is dropped and the anchor is destroyed.
        Process processfin = GetFromLastProcesses(anchor, null);
        if (processfin != null) { LastProcesses.Remove(processfin); }
        Anchors.Remove(anchor);
        Destroy(anchor);

        SelectedAnchor = null;
    }

    private Process GetFromLastProcesses(GameObject obj, BaseJoint addedJoint = null)
    {
        // Both fields must match exactly, so passing a null joint finds only entries that added an
        // object. A null or empty history returns null.
        if (LastProcesses == null || LastProcesses.Count == 0) { return null; }

        return LastProcesses.Where(p => p.AddedObject == obj && p.AddedJoint == addedJoint).FirstOrDefault();
    }

    /// <summary>
    /// Resets the game game.
    /// </summary>
    /// <param name="play">Starts the simulation again after a short delay.</param>
    public void Restart(bool play = false)
    {
        GameManager.Instance.IsGameOn = false;
        GameManager.Instance.Damage = 0;
        GameManager.Instance.Time = 0;
        GameManager.Instance.Fuel = GameManager.MaxFuel;

        foreach (GameObject anchor in Anchors)
        {
            anchor.GetComponent<Anchor>().ReturnPosition();
        }

        foreach (GameObject wheel in Wheels)
        {
            wheel.GetComponent<Wheel>().ReturnPosition();
        }

        foreach (GameObject rocket in Rockets)
        {
            rocket.GetComponent<Rocket>().ReturnPosition();
        }

        // The chassis gets its rotation cleared and returns to the position captured in
        // Initialize.
        MassObj.transform.localEulerAngles = new Vector3();
        MassObj.transform.position = _loadStartPos;

        // With play set, the run starts again through DelayedGo; otherwise the editor view comes
        // back.
        if(play) { DelayedGo(0.5f); }
        else
        {
            BuildAreaRenderer.enabled = true;
            Camera.main.GetComponent<Camera2DFollow>().SetSize(5);
        }
    }

    public void DelayedGo(float seconds)
    {
        StartCoroutine(DoDelayedGo(seconds));
    }
    private IEnumerator DoDelayedGo(float seconds)
    {
        // The game is marked on but CantHurt, so GetDamage adds nothing while the parts settle; Go
        // clears CantHurt.
        GameManager.Instance.IsGameOn = true;
        GameManager.Instance.CantHurt = true;
        BuildAreaRenderer.enabled = false;

        yield return new WaitForSeconds(0.05f);
        GameManager.Instance.Damage = 0;

        float time = 0;
        // With seconds set to 0.5, the loop waits three times (time 0, 0.2 and 0.4), so Go runs
        // about 0.65 s after start, counting the first 0.05 s wait.
        while (time < seconds)
        {
            yield return new WaitForSeconds(0.2f);
            GameManager.Instance.Damage = 0;
            GameManager.Instance.ResetTimeStamp();
            time += 0.2f;
        }

        Go();
    }

    /// <summary>
    /// Returns attached wheel to the anchor radius. If there is no wheel attached returns simple anchor radius.
    /// </summary>
    /// <param name="anchor">Selected anchor.</param>
    /// <returns></returns>
    public float GetRadiusOfAnchor(GameObject anchor)
    {
        if (anchor != null)
        {
            // If a wheel is hinged to the anchor, half the wheel's renderer width is returned;
            // otherwise half the anchor's. A null anchor gives 0.
            var wheel = Wheels.Where(w => w.GetComponent<Wheel>().GetComponent<HingeJoint2D>().connectedBody.gameObject == anchor).FirstOrDefault();
            if (wheel != null) { return wheel.GetComponent<Renderer>().bounds.size.x / 2; }

            return anchor.GetComponent<Renderer>().bounds.size.x / 2;
        }
        return 0;
    }

    /// <summary>
    /// Each anchor, wheel and rocket counts as a circle of half its renderer width, and shadows are
    /// skipped. A point hits when its distance is strictly less than radius plus that half width.
    /// An anchor at (1,0) of width 0.4, tested from (1.3,0) with radius 0.2, is at distance 0.3,
    /// which is below 0.4, so it hits. The chassis is tested as its bounds box grown by radius.
    /// </summary>
    public List<GameObject> CheckHitTest(float x, float y, float radius, bool includeSelectedAnchor, bool includeChassis, bool ignoreAnchors = false)
    {
        List<GameObject> returnList = new List<GameObject>();

        foreach (GameObject anchor in Anchors)
        {
            if (!ignoreAnchors)
            {
                if (!(anchor.GetComponent<Anchor>().IsShadow))
                {
                    // Check if this anchor is selected anchor and selected anchor is suppossed to skip the hit test.
                    if (anchor != SelectedAnchor || includeSelectedAnchor)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(x - anchor.transform.position.x, 2) + Mathf.Pow(y - anchor.transform.position.y, 2));

                        if (distance < radius + anchor.GetComponent<Renderer>().bounds.size.x / 2)
                        {
                            returnList.Add(anchor);
                        }
                    }
                }
            }
        }

        foreach (GameObject wheel in Wheels)
        {
            if (!wheel.GetComponent<Wheel>().IsShadow)
            {
                // Check if this anchor is selected anchor and selected anchor is suppossed to skip the hit test.
                if (includeSelectedAnchor || wheel.GetComponent<HingeJoint2D>().connectedBody.gameObject != SelectedAnchor)
                {
                    float distance = Mathf.Sqrt(Mathf.Pow(x - wheel.transform.position.x, 2) + Mathf.Pow(y - wheel.transform.position.y, 2));

                    if (distance < radius + wheel.GetComponent<Renderer>().bounds.size.x / 2)
                    {
                        returnList.Add(wheel);
                    }
                }
            }
        }

        foreach (GameObject rocket in this.Rockets)
        {
            if (!rocket.GetComponent<Rocket>().IsShadow)
            {
                if (includeSelectedAnchor || rocket.GetComponent<HingeJoint2D>().connectedBody.gameObject != SelectedAnchor)
                {
                    float distance = Mathf.Sqrt(Mathf.Pow(x - rocket.transform.position.x, 2) + Mathf.Pow(y - rocket.transform.position.y, 2));
                    // A rocket's size comes from the renderer of its Sprite object, not from the
                    // rocket itself.
                    if (distance < radius + rocket.GetComponent<Rocket>().Sprite.GetComponent<Renderer>().bounds.size.x / 2)
                    {
                        returnList.Add(rocket);
                    }
                }
            }
        }

        if (includeChassis)
        {
            float width = MassObj.GetComponent<Renderer>().bounds.size.x;
            float height = MassObj.GetComponent<Renderer>().bounds.size.y;
            if (x + radius > MassObj.transform.position.x - width / 2)
                if (x - radius < MassObj.transform.position.x + width / 2)
                    if (y + radius > MassObj.transform.position.y - height / 2)
                        if (y - radius < MassObj.transform.position.y + height / 2)
                        {
                            returnList.Add(MassObj);
                        }
        }

        return returnList;
    }

    /// <summary>
    /// Checks either given point is rendered in build area or not.
    /// </summary>
    /// <param name="x">X position of the point</param>
    /// <param name="y">Y position of the point</param>
    /// <returns></returns>
    public bool IsFreeArea(float x, float y)
    {
        // The comparisons are strict, so a point lying exactly on the edge counts as outside.
        if (x > buildArea.x && y > buildArea.y && x < buildArea.x + buildArea.width && y < buildArea.y + buildArea.height) { return true; }
        return false;
    }

    #region Sounds

    public void PlayOneShot(AudioClip clip)
    {
        SoundSource.PlayOneShot(clip);
    }
    #endregion

    #region private vars and methodes

    /// <summary>
    /// Updates SelectionMark position & scale.
    /// </summary>
    public void UpdateSelectionMark(bool ignoreAnchors = false, bool enableWhenAnchor = false)
    {
        if (SelectedAnchor != null)
        {
            SelectionMark.transform.position = SelectedAnchor.transform.position;
            // The mark's scale is the larger of the part radius and the action radius, plus 0.05
            // margin.
            float radius = Mathf.Max(GetRadiusOfAnchor(SelectedAnchor), Utils.GetRadiusOfAction(Action)) + 0.05f;
            SelectionMark.transform.localScale = new Vector3(radius, radius, 1);
            SelectionMark.GetComponent<Renderer>().enabled = true;

            List<GameObject> selection = CheckHitTest(SelectedAnchor.transform.position.x, SelectedAnchor.transform.position.y, Utils.GetRadiusOfAction(Action), false, true, ignoreAnchors && !enableWhenAnchor);
            // The mark is green when nothing overlaps or when any overlap is an anchor. It is red
            // when only wheels, rockets or the chassis overlap.
            if (selection.Count == 0 || selection.Where<GameObject>(a => a.GetComponent<Anchor>()).Count() > 0)
            {
                SelectionMark.GetComponent<SpriteRenderer>().color = new Color(0, 1, 0);
            }
            else
            {
                SelectionMark.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0);
            }
        }
        else
        {
            SelectionMark.GetComponent<Renderer>().enabled = false;
        }
    }

    public void Thrust()
    {
        if (GameManager.Instance.Fuel > 0)
        {
            List<Rocket> rockets = Rockets.Select(r => r.GetComponent<Rocket>()).ToList();
            foreach (Rocket rocket in rockets)
            {
                rocket.Thrust();
            }

            // Fuel drops by 10 per second of frame time; the last call can leave it below zero.
            GameManager.Instance.Fuel -= 10 * Time.deltaTime;
        }
    }

    private void TryLoadStage()
    {
        GameManager.Instance.SavedData.LoadStage(out List<AnchorData> anchors, out List<WheelData> wheels, out List<JointData> joints, out List<RocketData> rockets,
            GameManager.Instance.Stage, GameManager.Instance.Planet);

        // The lists read from the save for this stage and planet are handed to the builder, which
        // rebuilds the parts.
        Builder.LoadStage(anchors, wheels, joints, rockets);
        SelectedAnchor = null;
    }

    /// <summary>
    /// Added this value for the purpose of detecting mouse press & continue / up on the same Update call.
    /// </summary>
    private int pressingTime = 0;
    /// <summary>
    /// This is the chassis position captured in Initialize: fixed anchors are placed relative to
    /// it, and Restart moves the chassis back to it.
    /// </summary>
    private Vector3 _loadStartPos;
    #endregion
}
