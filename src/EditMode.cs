/*
 * Turns taps or left clicks on field cells into block placements through Main, and keeps the
 * button and toggle panels in step with the chosen block type. Button handlers set select,
 * buttonSelect and specialSelect, and AllButtonFlags packs these with the start and one-change
 * toggle states into one int. That int goes to Main.CreateBlock and BlockParam.SetStatusChange.
 * SetToggle reads the toggle states back from blocks on Main.FieldParent that share the selected
 * button ID. Main is looked up in Awake, and Update reads it every frame.
 */
using UnityEngine;

public class EditMode : MonoBehaviour {
	Ray ray;
	RaycastHit hit;
    Camera myCamera;

	int buttonSelect=0;
	int specialSelect=0;
	int oneChange=0;
	int startFlag=0;
	int select=0;
	
	bool first = true;
	bool firstToggle = true;
	int firstToggleFlag = 2;
	
	public UIPopupList popup;

	public UILabel playCountLabel;
	public UILabel newCountLabel;
	public Transform buttonParent;
	public Transform buttonSubParent;
	public Transform buttonBallParent;
	public Transform buttonToggleParent;
	public GameObject[] tabs;

	Main main;

	int buttonSelectOld = -1;
	bool tap=false;
	/// <summary>
	/// Packs the state as decimal digits: buttonSelect + 10*specialSelect + 100*startFlag +
	/// 1000*oneChange. For example, buttonSelect 3, specialSelect 0, startFlag 1 and oneChange 1
	/// give 3 + 0 + 100 + 1000 = 1103. The digits only stay apart while buttonSelect and
	/// specialSelect are below 10.
	/// </summary>
	public int AllButtonFlags{
		get{
			int _oneChange = oneChange*1000;
			int _startFlag = startFlag*100;
			return buttonSelect+10*specialSelect+_oneChange+_startFlag;
		}
	} 

	void Awake () {
		myCamera = Camera.main;
		GameObject root =  GameObject.Find ("Main Root");
		if (root != null) {
			main = root.GetComponent<Main> ();
		}
	}

	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Clearing the flag before the refresh means the goal popup is updated once per load, not
		// every frame.
		if (main.loadFlg) {
			main.loadFlg = false;
			OnLoadGoal();
		}

        // Exactly one touch acts on release; with no touch or several touches the mouse button is
        // checked instead.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Ended)
            {
                OnClickOrTap(touch.position);
            }
        }
        // エディタ上でのデバッグ用
        else if (Input.GetMouseButtonDown(0)) 
        {
            OnClickOrTap(Input.mousePosition);
        }
	}

    bool OnClickOrTap(Vector3 _vec)
    {
        // A select of 0 means no tool is chosen, so the tap is ignored; this is the only path that
        // returns false.
        if (select == 0) return false;
        ray = myCamera.ScreenPointToRay(_vec);

        if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity))
        {
            Transform objectHit = hit.collider.transform;
            if ("GameOverField" != hit.collider.tag
            && "GameContoller" != hit.collider.tag)
            {
                // The hit cell's local x gives the column and its negated local z gives the row.
                // The block kind passed on is one lower than select. The clicked cell object is
                // then destroyed and the blocks are lit again.
                main.CreateBlock((int)objectHit.localPosition.x, -(int)objectHit.localPosition.z, select - 1, AllButtonFlags);
                Destroy(hit.collider.gameObject);
                LightUpButton(buttonSelect);
            }
        }

        return true;
    }
	/// <summary>
	/// The pressed button's name gives the tool number. Every button in the group is enabled and
	/// then the pressed one is disabled, so the disabled button marks the current choice.
	/// </summary>
	public void OnButtonArrowClick(){
		select = Common.GetIntFromString (UIButton.current.name);
		SetButtonToggle (buttonParent, true);
		UIButton.current.isEnabled = false;
	}
	public void OnButtonClick(){
		select = Common.GetIntFromString (UIButton.current.name);
		SetButtonToggle (buttonSubParent, true);
		UIButton.current.isEnabled = false;
	}

	/// <summary>
	/// Forces select to 2, stores the button ID, brings tab 0 into view and loads that ID's toggle
	/// states from the field.
	/// </summary>
	public void OnButtonSub(){
		int num = Common.GetIntFromString (UIButton.current.name);
		select = 2;
		buttonSelect = num;
		SetButtonToggle (buttonParent, true);
		SetButtonToggle (buttonSubParent, true);
		SetActive (tabs[1], false);
		SetActive (tabs[0], true);
		UIButton.current.isEnabled = false;
		LightUpButton(buttonSelect);
		SetToggle (buttonSelect);
	}

	/// <summary>
	/// Hides the object by moving its local y to -1000 and shows it by setting y back to 0; the
	/// object stays active.
	/// </summary>
	void SetActive(GameObject obj, bool flg){
		Vector3 tmp = obj.transform.localPosition;
		float y = 0f;
		if(!flg){
			y = -1000f;
		}
		tmp.y = y;
		obj.transform.localPosition = tmp;
	}

	/// <summary>
	/// A num of 1 clears every flag, returns to tab 1 and re-enables the pressed button. It passes
	/// the nonzero ID 9999 to LightUpButton.
	/// </summary>
	public void OnButtonBall(){
		int num = Common.GetIntFromString (UIButton.current.name);
		select = 2;
		specialSelect = num;
		SetButtonToggle (buttonParent, true);
		SetButtonToggle (buttonBallParent, true);
		UIButton.current.isEnabled = false;
        if (num == 1)
		{
			startFlag=0;
			oneChange=0;
			buttonSelect = 0;
			specialSelect = 0;
			SetButtonToggle (buttonSubParent, true);
			SetActive (tabs[0], false);
			SetActive (tabs[1], true);
			UIButton.current.isEnabled = true;

			LightUpButton(9999);
		}
	}
	public void OnButtonToggle(){

		// Stored states are reloaded only when the button ID has changed since the last toggle
		// event, so repeated events keep the user's choice.
		if (  buttonSelect != buttonSelectOld ){
			SetToggle(buttonSelect);
		}
		buttonSelectOld = buttonSelect;

		UIToggle toggle = UIToggle.current;
		int _num = Common.GetIntFromString(toggle.name);

		int _flg = toggle.value?1:0;
		// Toggle number 1 is the start flag and 2 is one-change. SetToggleFlag then writes the
		// packed flags to every block with the selected ID.
		SetButtonToggleShow(_num, _flg, true);
		SetToggleFlag(buttonSelect);
	}
	/// <summary>
	/// When current is true the toggle already holds the new value, so only the sprite tint and the
	/// flag change. The red channel is 0 when the toggle is on and 1 when it is off. A num other
	/// than 1 or 2 does nothing.
	/// </summary>
	void SetButtonToggleShow(int num, int flg, bool current=false){
        if (num == 1)
        {
			UIToggle startToggle = buttonToggleParent.Find ("Start1").GetComponent<UIToggle>();
			if(!current){
				startToggle.value = (flg == 1)?true:false;
			}
			startToggle.GetComponent<UI2DSprite>().color = new Color(  (flg == 1)?0:1  ,1f, 1f ,1f);
			startFlag = flg;
		}
		else if( num == 2)
        {
			UIToggle oneChangeToggle = buttonToggleParent.Find("Change2").GetComponent<UIToggle>();
			if (!current)
			{
				oneChangeToggle.value = (flg == 1) ? true : false;
			}
			oneChangeToggle.GetComponent<UI2DSprite>().color = new Color(  (flg == 1)?0:1  ,1f, 1f ,1f);
			oneChange = flg;
		}
	}

	void SetToggle(int _buttonSelect){
		// Both flags start at 0 and become 1 if any block with this ID has them set.
		startFlag = 0;
		oneChange = 0;
		for(int i=0; i<main.FieldParent.childCount; i++){
			BlockParam block = main.FieldParent.GetChild(i).GetComponent<BlockParam>();
            if (block != null)
            {
                if (_buttonSelect == block.ButtonID)
                {
                    if (block.StartFlag == 1) startFlag = 1;
                    if (block.OneChange == 1) oneChange = 1;
                }
            }
		}
		Logger.Log("startFlag : "+startFlag+"oneChange : "+oneChange);
		SetButtonToggleShow(1, startFlag);
		SetButtonToggleShow(2, oneChange);
	}

	void SetToggleFlag(int _buttonSelect){
		// The very first call changes no block.
		if (firstToggle)
		{
			firstToggle = false;
			return;
		}
		for (int i = 0; i < main.FieldParent.childCount; i++)
		{
			BlockParam block = main.FieldParent.GetChild(i).GetComponent<BlockParam>();
			if (block != null && block.ButtonID == _buttonSelect)
			{
				block.SetStatusChange(AllButtonFlags);
			}
		}
	}

	void LightUpButton(int _select){
		// An ID of 0 means no button is selected, so nothing is lit.
		if (_select == 0) return;

		for(int i=0; i<main.FieldParent.childCount; i++){
			BlockParam block = main.FieldParent.GetChild(i).GetComponent<BlockParam>();
            if (block != null)
            {
                block.LightUpSelectSwitch(_select);
            }
		}
	}
	public void OnButtonSaveClick(){
		main.Save ();
	}

	/// <summary>
	/// Loads the stage chosen in the popup and shows its play count. It then switches to tab 1 and
	/// re-enables every button in all three groups.
	/// </summary>
	public void OnChangePullDown(){
		main.stage = Common.GetIntFromString (UIPopupList.current.value);
		main.Load ();
		playCountLabel.text = "" + main.count;

		SetActive (tabs [0], false);
		SetActive (tabs [1], true);
		SetButtonToggle (buttonParent, true);
		SetButtonToggle (buttonSubParent, true);
		SetButtonToggle (buttonBallParent, true);
	}
	public void OnChangeCountLabel(){
		main.count = Common.GetIntFromString (playCountLabel.text);
	}

	public void OnChangeRulePullDown(){
		int num = Common.GetIntFromString (UIPopupList.current.value);
		// The first call is skipped; later calls set the goal type from the popup's number.
		if (first == true) {
			first = false;
		} else {
			main.goalType = (Main.GoalType)num;
		}
	}
	void OnLoadGoal(){
		int num = (int)main.goalType;
		// The goal type's numeric value is used as the index into the popup items.
		popup.value =  popup.items[num];
	}
	void SetButtonToggle(Transform _tran, bool _flg){
		UIButton[] butons = _tran.GetComponentsInChildren<UIButton>();
		for(int i=0; i<butons.Length; i++){
			butons[i].isEnabled = _flg;
		}
	}
	}
