/// <summary>
/// Floor block driven by a packed decimal param.
/// </summary>
public class BlockParam : UnityEngine.MonoBehaviour {
    private float OFF_STAGE_Y;
    public int pa;
    public UnityEngine.Material[] materials;
    public bool onEdit;
    private bool oldOnEdit;
    private bool oneChangeFlag;
    private bool once;
    private UnityEngine.SkinnedMeshRenderer ui2dsp;
    private float ON_STAGE_Y = 1f;

    private UnityEngine.Vector3 workVec = new UnityEngine.Vector3();

    private UnityEngine.Color color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

    public int param {
        get {
            return this.pa;
        }
        set {
            this.pa = value;
        }
    }

    /// <summary>
    /// Digits of param, lowest first, are button, special type, start flag and one-change. 1142
    /// gives button 2, special 4, start 1, one-change 1.
    /// </summary>
    public int ButtonID {
        get {
            return this.param % 10;
        }
    }

    public int SpecialID {
        get {
            return this.param / 10 % 10;
        }
    }

    public int StartFlag {
        get {
            return this.param / 100 % 10;
        }
    }

    public int OneChange {
        get {
            return this.param / 1000 % 10;
        }
    }

    private void Awake() {
    }

    /// <summary>
    /// Outside edit mode, a special-4 block with start flag 1 begins hidden at once, with its
    /// collider off.
    /// </summary>
    public void SetStatus(int _param) {
        this.param = _param;
        if (!Singleton<GameDataMan>.I.editMode && this.StartFlag == 1) {
            if (this.SpecialID == 4) {
                this.Change(false, true);
            }
        }
    }

    /// <summary>
    /// Keeps this block's button and special digits and takes the start and one-change digits from
    /// _param. Higher digits are dropped, so 1042 with 123 gives 142.
    /// </summary>
    public void SetStatusChange(int _param) {
        int num = this.param % 100;
        int num2 = _param / 100 % 100 * 100;
        this.param = num + num2;
    }

    public int GetStatus() {
        return this.param;
    }

    public void OnSwitch(int _type) {
        // Stops repeat triggers until this block's next Update clears the flag.
        if (this.once) {
            return;
        }
        // Special 3 reacts only to switch type 1, while special 2 reacts to any type.
        if (this.SpecialID == 3 && _type == 1) {
            // A one-change switch toggles once. The first press flags every block sharing its
            // button, so later presses return early until Reset.
            if (this.OneChange == 1 && !Singleton<GameDataMan>.I.editMode) {
                if (!this.oneChangeFlag) {
                    this.ChangeOneChangeBlocks(this.ButtonID);
                }
                else {
                    return;
                }
            }
            this.ChangeBlocksActive(this.ButtonID, 4);
            this.once = true;
        }
        if (this.SpecialID == 2) {
            if (this.OneChange == 1 && !Singleton<GameDataMan>.I.editMode) {
                if (!this.oneChangeFlag) {
                    this.ChangeOneChangeBlocks(this.ButtonID);
                }
                else {
                    return;
                }
            }
            this.ChangeBlocksActive(this.ButtonID, 4);
            this.once = true;
        }
    }

    public void LightUpSelectSwitch(int _select_button) {
        if (_select_button == this.ButtonID) {
            this.onEdit = true;
        }
        else {
            this.onEdit = false;
        }
    }

    public void Update() {
        this.once = false;
        // Acts only when onEdit changes, so calling LightUpSelectSwitch every frame does not
        // restart the pulse.
        if (this.onEdit != this.oldOnEdit) {
            if (this.onEdit) {
                iTween.Stop(base.gameObject);
                // Alpha ping-pongs between 1 and 0, taking 0.8 s each way, until stopped.
                iTween.ValueTo(base.gameObject, iTween.Hash(new object[] {
                    "from",
                    1f,
                    "to",
                    0,
                    "time",
                    0.8f,
                    "onUpdate",
                    "OnUpdateColor",
                    "looptype",
                    iTween.LoopType.pingPong,
                    "easetype",
                    iTween.EaseType.linear
                }));
            }
            else {
                iTween.Stop(base.gameObject);
                // Stopping can leave alpha mid-fade, so it is forced back to opaque.
                this.OnUpdateColor(1f);
            }
        }
        this.oldOnEdit = this.onEdit;
    }

    private void OnUpdateColor(float _val) {
        color = GetComponent<UnityEngine.Renderer>().material.color;
        color.a = _val;
        GetComponent<UnityEngine.Renderer>().material.color = color;
    }

    private void ChangeBlocksActive(int _buttonid, int _spid) {
        // Needs a "Main Root" object with Main. Only special-4 blocks with the same button toggle.
        UnityEngine.Transform fieldParent = UnityEngine.GameObject.Find("Main Root").GetComponent<Main>().FieldParent;
        for (int i = 0; i < fieldParent.childCount; i++) {
            BlockParam blockParam = fieldParent.GetChild(i).GetComponent<BlockParam>();
            if (blockParam != null) {
                if (blockParam.ButtonID == _buttonid) {
                    if (blockParam.SpecialID == _spid) {
                        blockParam.Change(false, false);
                    }
                }
            }
        }
    }

    private void ChangeOneChangeBlocks(int _buttonid) {
        UnityEngine.Transform fieldParent = UnityEngine.GameObject.Find("Main Root").GetComponent<Main>().FieldParent;
        for (int i = 0; i < fieldParent.childCount; i++) {
            BlockParam blockParam = fieldParent.GetChild(i).GetComponent<BlockParam>();
            if (blockParam != null) {
                if (blockParam.ButtonID == _buttonid) {
                    blockParam.ChangeOneChangeBlock();
                }
            }
        }
    }

    /// <summary>
    /// Every same-button block is flagged, but only one-change special 2 or 3 blocks swap the cube
    /// for the flat floor.
    /// </summary>
    private void ChangeOneChangeBlock() {
        this.oneChangeFlag = true;
        if (this.OneChange == 1) {
            if (this.SpecialID == 2 || this.SpecialID == 3) {
                base.transform.Find("floor_cube").GetComponent<UnityEngine.SkinnedMeshRenderer>().enabled = false;
                base.transform.Find("floor").GetComponent<UnityEngine.MeshRenderer>().enabled = true;
            }
        }
    }

    private void Change(bool init = false, bool start = false) {
        // Init toggles take 0.1 s and others take 0.5 s; start skips the fade entirely.
        float num = init ? 0.1f : 0.5f;
        if (this.ui2dsp == null) {
            UnityEngine.Transform transform = base.transform.Find("floor_cube");
            if (transform == null) {
                return;
            }
            this.ui2dsp = transform.GetComponent<UnityEngine.SkinnedMeshRenderer>();
        }
        // ON_STAGE_Y serves as full alpha. Only an exact 1 counts as shown, so a block caught
        // mid-fade fades back in.
        if (this.ui2dsp.material.color.a == this.ON_STAGE_Y) {
            // The collider switches before the fade starts, so collision follows the toggle at
            // once, not the animation.
            base.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = false;
            if (start) {
                this.ITweenUpdate(this.OFF_STAGE_Y);
                return;
            }
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]{"from",this.ON_STAGE_Y,"to",this.OFF_STAGE_Y,"time",num,"onupdate","ITweenUpdate"}));
        }
        else {
            base.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = true;
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]{"from",this.OFF_STAGE_Y,"to",this.ON_STAGE_Y,"time",num,"OnUpdate","ITweenUpdate"}));
        }
    }

    public void ITweenUpdate(float _flo) {
        UnityEngine.Color color = this.ui2dsp.material.color;
        color.a = _flo;
        this.ui2dsp.material.color = color;
    }

    public void ITweenTrue(float _flo) {
        this.ui2dsp.enabled = false;
        Logger.Log("True");
    }

    public void ITweenBack(float _flo) {
        Logger.Log("Back");
    }

    public void Reset() {
        // Restores the layout state: a special-4 block becomes opaque and solid, then is hidden
        // again at once if its start flag is set.
        this.oneChangeFlag = false;
        iTween.Stop(base.gameObject);
        if (this.SpecialID == 4) {
            if (this.ui2dsp == null) {
                UnityEngine.Transform transform = base.transform.Find("floor_cube");
                if (transform == null) {
                    return;
                }
                this.ui2dsp = transform.GetComponent<UnityEngine.SkinnedMeshRenderer>();
            }
            UnityEngine.Color color = this.ui2dsp.material.color;
            color.a = 1f;
            this.ui2dsp.material.color = color;
            base.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = true;
            if (this.StartFlag == 1) {
                this.Change(true, true);
                return;
            }
        }
        else {
            if (this.OneChange == 1) {
                if (this.SpecialID == 2 || this.SpecialID == 3) {
                    base.transform.Find("floor_cube").GetComponent<UnityEngine.SkinnedMeshRenderer>().enabled = true;
                    base.transform.Find("floor").GetComponent<UnityEngine.MeshRenderer>().enabled = false;
                }
            }
        }
    }

    public void StartGoalAnimation() {
        base.transform.Find("floor_cube").GetComponent<UnityEngine.Animator>().SetTrigger("GoalEffect");
        iTween.ValueTo(base.gameObject, iTween.Hash(new object[]{"from",this.ON_STAGE_Y,"to",this.OFF_STAGE_Y,"time",0.7f,"onupdate","GoalUpdate"}));
    }

    public void GoalUpdate(float _flo) {
        if (this.ui2dsp == null) {
            // Takes the renderer on floor_cube's first child. A renderer already cached by Change
            // or Reset is faded instead.
            UnityEngine.Transform child = base.transform.Find("floor_cube").GetChild(0);
            this.ui2dsp = child.GetComponent<UnityEngine.SkinnedMeshRenderer>();
        }
        UnityEngine.Color color = this.ui2dsp.material.color;
        color.a = _flo;
        this.ui2dsp.material.color = color;
    }
}
