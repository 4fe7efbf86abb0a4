/*
 * Rolls the two-cell player block a quarter turn per input and checks the floor when the roll
 * ends. Update, or OnButtonKey from the key buttons, picks a direction from 1 to 4. StartRoll
 * fixes a pivot edge and an axis, and UpdateRoll turns the block over ROLL_FRAME frames. Snap then
 * squares the block up, and CheckField chooses between a fall (Main.Reset), a goal (Main.Goal), or
 * pressing switches and counting a move (Main.CountDown). keyDown stays true for the whole roll
 * and blocks new input, and goalFlg stops input after PlayGoalAnimation.
 */
using UnityEngine;

/// <summary>
/// 1x1x2 のブロック（Player）を転がす。縦置きのとき下にある端が「後ろ(back)」、上が「前(forward)」。
/// 転がり終わりに下の床を調べて、落下・ゴール・スイッチ・手数を Main に伝える。
/// </summary>
public class CubeController : MonoBehaviour
{
    //転がり中（Main.CanUseBUtton が見る）
    public bool keyDown = false;

    const int   ROLL_FRAME   = 6;                   //1回の転がりのフレーム数
    /// <summary>
    /// Six frames of 15 degrees make exactly 90.
    /// </summary>
    const float ROLL_ANGLE   = 90.0f / ROLL_FRAME;  //1フレームの角度
    const float FLICK_LENGTH = 30.0f;               //これより短いフリックは無視

    //1 上(+z) 2 下(-z) 3 左(-x) 4 右(+x)。キーボタンの名前の数字と同じ
    static readonly Vector3[] DIRECTION = {
        Vector3.zero, Vector3.forward, Vector3.back, Vector3.left, Vector3.right };

    Main    main;
    bool    goalFlg = false;
    int     rollFrame = 0;
    Vector3 rollPivot;
    Vector3 rollAxis;
    bool    touching = false;
    Vector2 touchStart;

    Main GetMain()
    {
        if (main == null)
            main = GameObject.Find("Main Root").GetComponent<Main>();
        return main;
    }

    /// <summary>
    /// 縦置き（後ろが下）に戻して入力を受け付ける。Main.Awake から自分の Awake より先に呼ばれる
    /// </summary>
    public void Init()
    {
        keyDown   = false;
        rollFrame = 0;
        goalFlg   = false;
        touching  = false;
        Vector3 pos = transform.localPosition;
        // A y of 1 puts the standing block's bottom on the floor top at 0, and x and z are rounded
        // onto a cell.
        transform.localPosition = new Vector3(Mathf.Round(pos.x), 1, Mathf.Round(pos.z));
        transform.localRotation = Quaternion.identity;
    }

    void Update()
    {
        if (!keyDown)
        {
            // Keys win over a flick in the same frame, but the flick is still read so its touch
            // state stays current.
            int dir = GetKeyDirection();
            int flick = GetFlickDirection();
            if (dir == 0)
                dir = flick;
            if (dir != 0 && CanMove())
                StartRoll(dir);
        }
        if (keyDown)
            UpdateRoll();
    }

    bool CanMove()
    {
        //ゴール後・転がり中・ダイアログで止まっている間は動かない
        if (goalFlg || keyDown || Time.timeScale == 0)
            return false;
        return GetMain().CanUseBUtton();
    }

    int GetKeyDirection()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow)) return 1;
        if (Input.GetKeyDown(KeyCode.DownArrow)) return 2;
        if (Input.GetKeyDown(KeyCode.LeftArrow)) return 3;
        if (Input.GetKeyDown(KeyCode.RightArrow)) return 4;
        return 0;
    }

    //タッチの始まりから終わりまでの向き
    int GetFlickDirection()
    {
        // Flicks are read only when GameDataMan.useFlick is on, and only from the first touch.
        if (!Singleton<GameDataMan>.I.useFlick || Input.touchCount == 0)
            return 0;
        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
        {
            touching = true;
            touchStart = touch.position;
            return 0;
        }
        if (touch.phase != TouchPhase.Ended || !touching)
            return 0;
        touching = false;
        // A touch that moves less than 30 between start and end counts as a tap and gives no
        // direction.
        if (Vector2.Distance(touchStart, touch.position) < FLICK_LENGTH)
            return 0;
        // The angle is split into quarters: -45 to 45 is right (4), 45 to 135 is up (1), -135 to
        // -45 is down (2), and anything else is left (3).
        float angle = Common.GetAngle(touchStart, touch.position);
        if (angle >= -45 && angle < 45) return 4;
        if (angle >= 45 && angle < 135) return 1;
        if (angle >= -135 && angle < -45) return 2;
        return 3;
    }

    /// <summary>
    /// キーボタン（Up1, Down2, Left3, Right4）
    /// </summary>
    public void OnButtonKey()
    {
        // The direction is the number in the pressed button's name, so Up1 gives 1; anything
        // outside 1 to 4 is ignored.
        int dir = Common.GetIntFromString(UIButton.current.name);
        if (dir < 1 || dir > 4 || !CanMove())
            return;
        StartRoll(dir);
    }

    //転がる向きの下の辺を軸にする
    void StartRoll(int _dir)
    {
        Vector3 d = DIRECTION[_dir];
        Vector3 center = transform.localPosition;
        // longAxis is the block's long side; it points up when the block is standing.
        Vector3 longAxis = transform.localRotation * Vector3.up;
        //長い向きに転がるなら 1、横向きなら 0.5
        float half = Mathf.Abs(Vector3.Dot(longAxis, d)) > 0.5f ? 1.0f : 0.5f;
        // Standing at (2,1,3) and rolling right: the dot product is 0, half is 0.5, and the pivot
        // is (2.5,0,3). Lying along x at (2.5,0.5,3) and rolling right: the dot product is 1, half
        // is 1, and the pivot is (3.5,0,3), the far bottom edge.
        rollPivot = new Vector3(center.x, 0, center.z) + d * half;
        // Cross(up, d) gives the axis that tips the top toward d; for right (+x) it is (0,0,-1).
        rollAxis  = Vector3.Cross(Vector3.up, d);
        rollFrame = ROLL_FRAME;
        keyDown   = true;
    }

    void UpdateRoll()
    {
        // Main Root と FieldParent は原点なのでローカル＝ワールド
        transform.RotateAround(rollPivot, rollAxis, ROLL_ANGLE);
        rollFrame--;
        if (rollFrame > 0)
            return;
        // Snap runs before keyDown is cleared, so CheckField reads settled values.
        Snap();
        keyDown = false;
        CheckField();
    }

    //誤差がたまらないように位置は0.5刻み、向きは90度刻みに揃える
    void Snap()
    {
        Vector3 p = transform.localPosition;
        // Positions use half steps because a lying block's centre falls between cells, for example
        // at x 2.5.
        transform.localPosition = new Vector3(Mathf.Round(p.x * 2) / 2, Mathf.Round(p.y * 2) / 2, Mathf.Round(p.z * 2) / 2);
        Vector3 up = RoundVector(transform.localRotation * Vector3.up);
        Vector3 fw = RoundVector(transform.localRotation * Vector3.forward);
        // Rebuilding the rotation from rounded forward and up vectors removes drift left by the
        // six small turns.
        transform.localRotation = Quaternion.LookRotation(fw, up);
    }

    static Vector3 RoundVector(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }

    //後ろと前の端のキューブの中心
    void GetEnds(out Vector3 _back, out Vector3 _forward)
    {
        // Each end cube's centre is half a cell from the middle along the long axis; standing at y
        // 1, back is at y 0.5 and forward at 1.5.
        Vector3 half = transform.localRotation * new Vector3(0, 0.5f, 0);
        _back    = transform.localPosition - half;
        _forward = transform.localPosition + half;
    }

    //そのマスにある、当たり判定が有効な床（無ければ null）
    Transform FindBlock(Vector3 _pos)
    {
        int x = Mathf.RoundToInt(_pos.x);
        int z = Mathf.RoundToInt(_pos.z);
        Transform field = GetMain().FieldParent;
        for (int i = 0; i < field.childCount; i++)
        {
            Transform child = field.GetChild(i);
            // None はエディット用の空きマス
            if (child.name == "None")
                continue;
            if (Mathf.RoundToInt(child.localPosition.x) != x || Mathf.RoundToInt(child.localPosition.z) != z)
                continue;
            // A matching child with no collider, or a disabled one, is skipped and the search goes
            // on, so another child in the same cell can still count.
            BoxCollider col = child.GetComponent<BoxCollider>();
            if (col != null && col.enabled)
                return child;
        }
        return null;
    }

    void CheckField()
    {
        Vector3 back, forward;
        GetEnds(out back, out forward);
        // The block is upright when its ends differ in height.
        bool stand = Mathf.Abs(forward.y - back.y) > 0.5f;
        Transform backBlock = FindBlock(back);
        Transform forwardBlock = FindBlock(forward);
        //落下
        if (backBlock == null || forwardBlock == null)
        {
            GetMain().Reset(true);
            return;
        }
        // Goal is checked before switches, so a goal move presses nothing and is not counted.
        if (IsGoal(stand, back.y < forward.y, backBlock, forwardBlock))
        {
            GetMain().Goal();
            return;
        }
        //縦なら重いスイッチも押せる
        int type = stand ? 1 : 0;
        // The message passes 1 when upright and 0 when lying. An upright block has both ends in
        // one cell, so the second send is skipped.
        backBlock.SendMessage("OnSwitch", type, SendMessageOptions.DontRequireReceiver);
        if (forwardBlock != backBlock)
            forwardBlock.SendMessage("OnSwitch", type, SendMessageOptions.DontRequireReceiver);
        GetMain().CountDown();
    }

    bool IsGoal(bool _stand, bool _backDown, Transform _backBlock, Transform _forwardBlock)
    {
        switch (GetMain().goalType)
        {
        case Main.GoalType.TATE:
            //縦置きで、下の端がマスの名前と同じ
            if (!_stand)
                return false;
            // _backDown is true when back is the lower end. Upright with back down needs GoalBack
            // under it, and the other way up needs GoalForward.
            return _backBlock.name == (_backDown ? "GoalBack" : "GoalForward");
        case Main.GoalType.YOKO:
            //横置きで、前が GoalForward・後ろが GoalBack
            return !_stand && _forwardBlock.name == "GoalForward" && _backBlock.name == "GoalBack";
        case Main.GoalType.TATEALL:
            return _stand && IsGoalBlock(_backBlock);
        }
        return false;
    }

    static bool IsGoalBlock(Transform _block)
    {
        return _block != null && (_block.name == "GoalForward" || _block.name == "GoalBack");
    }

    /// <summary>
    /// ゴール演出：入力を止め、下のゴールマスを光らせてブロックを沈める
    /// </summary>
    public void PlayGoalAnimation()
    {
        goalFlg = true;
        Vector3 back, forward;
        GetEnds(out back, out forward);
        Transform backBlock = FindBlock(back);
        Transform forwardBlock = FindBlock(forward);
        // Only goal cells under either end are told to animate.
        if (IsGoalBlock(backBlock))
            backBlock.SendMessage("StartGoalAnimation", SendMessageOptions.DontRequireReceiver);
        if (forwardBlock != backBlock && IsGoalBlock(forwardBlock))
            forwardBlock.SendMessage("StartGoalAnimation", SendMessageOptions.DontRequireReceiver);
        // Sinks the block 2 units over one second in local space.
        iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y - 2.0f, "time", 1.0f, "islocal", true));
    }
}
