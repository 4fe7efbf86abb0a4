/*
 * Keeps a block's settings as four decimal digits of one integer (button id in the ones, special
 * kind in the tens, start flag in the hundreds, one-change flag in the thousands) and drives the
 * block's look and collider from them. A switch block of kind 2, or kind 3 when switched with type
 * 1, walks the direct children of the main root's field parent. It toggles every kind-4 block
 * sharing its button id between shown and hidden by tweening the floor cube's alpha. With the
 * one-change digit set outside edit mode, a switch first flags all same-button blocks and swaps
 * one-change switches to their plain floor, and a switch already flagged returns without toggling.
 * Reset undoes this.
 */
using UnityEngine;

public class BlockParam : MonoBehaviour {
    /// <summary>
    /// Never assigned, so it stays at the float default of 0 and hidden blocks fade to fully
    /// transparent.
    /// </summary>
    private float HIDDEN_ALPHA;
    public int pa;
    public Material[] materials;
    public bool onEdit;
    private bool oldOnEdit;
    private bool oneChangeFlag;
    /// <summary>
    /// Set after a switch toggles and cleared at the start of each Update, so OnSwitch acts at most
    /// once per frame on this block.
    /// </summary>
    private bool once;
    private SkinnedMeshRenderer cubeRenderer;
    private float SHOWN_ALPHA = 1f;

    private Vector3 workVec = new Vector3();

    private Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public int param {
        get {
            return pa;
        }
        set {
            pa = value;
        }
    }

    /// <summary>
    /// Example: param 1423 gives ButtonID 3, SpecialID 2, StartFlag 4 and OneChange 1.
    /// </summary>
    public int ButtonID {
        get {
            return param % 10;
        }
    }

    public int SpecialID {
        get {
            return param / 10 % 10;
        }
    }

    public int StartFlag {
        get {
            return param / 100 % 10;
        }
    }

    public int OneChange {
        get {
            return param / 1000 % 10;
        }
    }

    private void Awake() {
    }

    public void SetStatus(int _param) {
        param = _param;
        // Outside edit mode a kind-4 block with start flag 1 is hidden at once, because start
        // skips the fade.
        if (!Singleton<GameDataMan>.I.editMode && StartFlag == 1) {
            if (SpecialID == 4) {
                Change(false, true);
            }
        }
    }

    /// <summary>
    /// Keeps the current button and special digits and takes the hundreds and thousands digits of
    /// _param: current 1423 with _param 1108 gives 23 + 1100 = 1123.
    /// </summary>
    public void SetStatusChange(int _param) {
        int buttonAndSpecial = param % 100;
        int startAndOneChange = _param / 100 % 100 * 100;
        param = buttonAndSpecial + startAndOneChange;
    }

    public int GetStatus() {
        return param;
    }

    public void OnSwitch(int _type) {
        if (once) {
            return;
        }
        // Kind 3 reacts only to type 1, while kind 2 below reacts to any type.
        if (SpecialID == 3 && _type == 1) {
            if (OneChange == 1 && !Singleton<GameDataMan>.I.editMode) {
                // The first one-change press sets oneChangeFlag on every same-button block, so a
                // later press from a flagged switch returns before toggling anything.
                if (!oneChangeFlag) {
                    ChangeOneChangeBlocks(ButtonID);
                }
                else {
                    return;
                }
            }
            ChangeBlocksActive(ButtonID, 4);
            once = true;
        }
        if (SpecialID == 2) {
            if (OneChange == 1 && !Singleton<GameDataMan>.I.editMode) {
                if (!oneChangeFlag) {
                    ChangeOneChangeBlocks(ButtonID);
                }
                else {
                    return;
                }
            }
            ChangeBlocksActive(ButtonID, 4);
            once = true;
        }
    }

    public void LightUpSelectSwitch(int _select_button) {
        if (_select_button == ButtonID) {
            onEdit = true;
        }
        else {
            onEdit = false;
        }
    }

    public void Update() {
        once = false;
        // Comparing with the previous frame's value starts or stops the pulse only on the frame
        // onEdit changes, not every frame.
        if (onEdit != oldOnEdit) {
            if (onEdit) {
                iTween.Stop(gameObject);
                // Pulses this object's alpha between 1 and 0 every 0.8 seconds, back and forth,
                // through OnUpdateColor.
                iTween.ValueTo(gameObject, iTween.Hash(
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
                ));
            }
            else {
                iTween.Stop(gameObject);
                // Stopping the pulse could leave any alpha, so full opacity is restored.
                OnUpdateColor(1f);
            }
        }
        oldOnEdit = onEdit;
    }

    /// <summary>
    /// Works on the Renderer of this object, not on the floor cube renderer that Change and Reset
    /// use.
    /// </summary>
    private void OnUpdateColor(float _val) {
        color = GetComponent<Renderer>().material.color;
        color.a = _val;
        GetComponent<Renderer>().material.color = color;
    }

    private void ChangeBlocksActive(int _buttonid, int _spid) {
        // Needs a scene object named "Main Root" with a Main component, and only direct children
        // of FieldParent are searched.
        Transform fieldParent = GameObject.Find("Main Root").GetComponent<Main>().FieldParent;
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
        Transform fieldParent = GameObject.Find("Main Root").GetComponent<Main>().FieldParent;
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
    /// The flag is set on every block passed in, but the mesh swap happens only for one-change
    /// switches of kind 2 or 3.
    /// </summary>
    private void ChangeOneChangeBlock() {
        oneChangeFlag = true;
        if (OneChange == 1) {
            if (SpecialID == 2 || SpecialID == 3) {
                transform.Find("floor_cube").GetComponent<SkinnedMeshRenderer>().enabled = false;
                transform.Find("floor").GetComponent<MeshRenderer>().enabled = true;
            }
        }
    }

    /// <summary>
    /// init picks a 0.1 second fade instead of 0.5, and start sets the hidden alpha at once with no
    /// tween.
    /// </summary>
    private void Change(bool init = false, bool start = false) {
        float fadeTime = init ? 0.1f : 0.5f;
        // The renderer is looked up once and cached; a block without a floor_cube child is left
        // untouched.
        if (cubeRenderer == null) {
            Transform cube = transform.Find("floor_cube");
            if (cube == null) {
                return;
            }
            cubeRenderer = cube.GetComponent<SkinnedMeshRenderer>();
        }
        // Only an exact 1 counts as shown, so a block caught mid-fade fades back in.
        if (cubeRenderer.material.color.a == SHOWN_ALPHA) {
            // The collider is turned off as soon as hiding starts, and turned back on as soon as
            // showing starts below.
            gameObject.GetComponent<BoxCollider>().enabled = false;
            if (start) {
                ITweenUpdate(HIDDEN_ALPHA);
                return;
            }
            iTween.ValueTo(gameObject, iTween.Hash("from",SHOWN_ALPHA,"to",HIDDEN_ALPHA,"time",fadeTime,"onupdate","ITweenUpdate"));
        }
        else {
            gameObject.GetComponent<BoxCollider>().enabled = true;
            iTween.ValueTo(gameObject, iTween.Hash("from",HIDDEN_ALPHA,"to",SHOWN_ALPHA,"time",fadeTime,"OnUpdate","ITweenUpdate"));
        }
    }

    /// <summary>
    /// Receives each tweened value and writes it into the cube material's alpha, keeping its
    /// colour.
    /// </summary>
    public void ITweenUpdate(float _alpha) {
        Color color = cubeRenderer.material.color;
        color.a = _alpha;
        cubeRenderer.material.color = color;
    }

    public void ITweenTrue(float _alpha) {
        cubeRenderer.enabled = false;
        Logger.Log("True");
    }

    public void ITweenBack(float _alpha) {
        Logger.Log("Back");
    }

    /// <summary>
    /// Clears the one-change flag and stops tweens. Kind-4 blocks are forced visible with their
    /// collider on, and other one-change switches get their cube back in place of the plain floor.
    /// </summary>
    public void Reset() {
        oneChangeFlag = false;
        iTween.Stop(gameObject);
        if (SpecialID == 4) {
            if (cubeRenderer == null) {
                Transform cube = transform.Find("floor_cube");
                if (cube == null) {
                    return;
                }
                cubeRenderer = cube.GetComponent<SkinnedMeshRenderer>();
            }
            Color color = cubeRenderer.material.color;
            // Alpha must be exactly 1 here so that Change sees the block as shown and hides it
            // again for start-flag blocks.
            color.a = 1f;
            cubeRenderer.material.color = color;
            gameObject.GetComponent<BoxCollider>().enabled = true;
            if (StartFlag == 1) {
                Change(true, true);
                return;
            }
        }
        else {
            if (OneChange == 1) {
                if (SpecialID == 2 || SpecialID == 3) {
                    transform.Find("floor_cube").GetComponent<SkinnedMeshRenderer>().enabled = true;
                    transform.Find("floor").GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }

    public void StartGoalAnimation() {
        transform.Find("floor_cube").GetComponent<Animator>().SetTrigger("GoalEffect");
        // Fades alpha from 1 to 0 over 0.7 seconds through GoalUpdate, alongside the GoalEffect
        // animator trigger.
        iTween.ValueTo(gameObject, iTween.Hash("from",SHOWN_ALPHA,"to",HIDDEN_ALPHA,"time",0.7f,"onupdate","GoalUpdate"));
    }

    public void GoalUpdate(float _alpha) {
        // With nothing cached yet, the renderer comes from floor_cube's first child; whichever
        // renderer is cached first is then shared with Change and Reset.
        if (cubeRenderer == null) {
            Transform child = transform.Find("floor_cube").GetChild(0);
            cubeRenderer = child.GetComponent<SkinnedMeshRenderer>();
        }
        Color color = cubeRenderer.material.color;
        color.a = _alpha;
        cubeRenderer.material.color = color;
    }
}
