/*
 * Static helpers shared by the game's scripts. They pull digits or letters out of names, search
 * arrays and a Transform's children, size and layer NGUI UI2DSprite widgets, and start tween,
 * Flash and particle playback. GetChildsPosition sorts children with Number, which in turn uses
 * GetIntFromString. ChangeFlagListFromIDList builds a 0/1 flag array from 1-based ids, and
 * GetIDInIDList and RandomRangeCostum read that array back as 1-based ids. The Play methods and
 * CanUseButtonGame look up their players by tag or object name at call time, so those objects must
 * already be in the loaded scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public static class Common
{
    public delegate void CommonCallback();

    public static readonly int CLEAR_FLAG = 99;
    /// <summary>
    /// 文字列から整数値をサーチして返す
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static int GetIntFromString(string text)
    {
        // Every non-digit is removed and the remaining digits are joined, so "Pos1_2" becomes
        // "12", not 1 or 2.
        Regex r = new Regex("[^0-9]");
        //replaceでマッチしたものを置換
        string result = r.Replace(text, string.Empty);
        // int.Parse throws when no digit is left or when the joined digits exceed int range; a
        // minus sign is stripped too, so the result is never negative.
        return int.Parse(result);
    }

    /// <summary>
    /// 文字列から英字をサーチして返す
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string GetString(string text)
    {
        // IgnoreCase makes the class reject only non-letters, so both cases survive: "Tile_a12B"
        // returns "TileaB".
        Regex r = new Regex("[^A-Z]", RegexOptions.IgnoreCase);

        //replaceでマッチしたものを置換
        string result = r.Replace(text, string.Empty);
        return result;
    }

    /// <summary>
    /// 配列の中身を確認しput_numを返す
    /// </summary>
    /// <param name="_array"></param>
    /// <param name="_str"></param>
    /// <returns></returns>
    public static int GetStringNumByArray(string[] _array, string _str)
    {
        // Returns the first index whose string is equal to _str; when nothing matches, it logs an
        // error and returns -1.
        for (int a = 0; a < _array.Length; ++a)
        {
            if (_array[a] == _str)
                return a;
        }
        Debug.LogError("登録していないタグ : " + _str + "      " + _array);
        return -1;
    }

    /// <summary>
    /// 配列の中身を確認しput_numを返す
    /// </summary>
    /// <param name="_array"></param>
    /// <param name="_str"></param>
    /// <returns></returns>
    public static int GetStringNumByObjects(GameObject[] _array, string _str)
    {
        for (int a = 0; a < _array.Length; ++a)
        {
            if (_array[a].name == _str)
                return a;
        }
        Debug.LogError("登録していないタグ : " + _str);
        return -1;
    }

    /// <summary>
    /// 2点の座標からの角度を取得
    /// </summary>
    /// <param name="_p1">座標1</param>
    /// <param name="_p2">座標2</param>
    /// <returns></returns>
    public static float GetAngle(Vector2 _p1, Vector2 _p2)
    {
        float dx = _p2.x - _p1.x;
        float dy = _p2.y - _p1.y;
        // Atan2 measures the angle from _p1 toward _p2 from the +x axis. In degrees it runs from
        // -180 to 180: (0,0) to (0,1) gives 90, and (0,0) to (-1,0) gives 180.
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// 範囲エリアのRectを作成
    /// </summary>
    /// <param name="_sp1">ベーススプライト</param>
    /// <param name="_sp2">移動スプライト</param>
    /// <param name="_x">移動可能距離</param>
    /// <param name="_y">高さズレ</param>
    /// <returns></returns>
    public static Rect CreateRect(UI2DSprite _sp1, UI2DSprite _sp2, float _x = 0, float _y = 0)
    {
        // Example: a base at local x 0 with width 400 and a moving width of 100 gives x 50 and
        // width 300. _y lowers y and shrinks the height by the same amount.
        return new Rect()
            {
                x = _sp1.transform.localPosition.x + _sp2.width / 2,
                y = _sp1.transform.localPosition.y - _y,
                width = _sp1.width - _sp2.width,
                height = _sp1.height - _y
            };
    }

    public static void SetAndSortDepth(UI2DSprite[] _sprites,int _base_depth)
    {
        
    }

    /// <summary>
    /// 子オブジェクトの位置を取得(V3[]で返す)
    /// </summary>
    /// <param name="_parent"></param>
    /// <returns></returns>
    public static Vector3[] GetChildsPosition(Transform _parent)
    {
        List<Transform> trans = new List<Transform>();
        List<Vector3> pos = new List<Vector3>();

        int child_num = _parent.childCount;

        Transform[] childs = new Transform[child_num];

        for (int a = 0; a < child_num; a++)
            childs[a] = _parent.GetChild(a);
        
        trans.AddRange(childs);
        //ソート
        trans.Sort(Number);

        foreach (Transform t in trans)
            pos.Add(new Vector3(t.localPosition.x, t.localPosition.y, t.localPosition.z));
        return pos.ToArray();
    }

    /// <summary>
    /// 子供をソートするときに使う
    /// </summary>
    /// <param name="_a"></param>
    /// <param name="_b"></param>
    /// <returns></returns>
    public static int Number(Transform _a, Transform _b)
    {
        // The sign follows the order of the two name numbers, as List.Sort expects; names that
        // share a number end up in no defined order.
        return GetIntFromString(_a.name) - GetIntFromString(_b.name);
    }

    public static void SetDimensions(UI2DSprite _ui2dsp, float rate = 1)
    {
        if (_ui2dsp.sprite2D != null)
        {
            // Rounds up the texture rect scaled by rate: a width of 101 at rate 0.5 gives 51.
            // Nothing changes when no sprite is assigned.
            _ui2dsp.SetDimensions(
              Mathf.CeilToInt(_ui2dsp.sprite2D.textureRect.width * rate),
              Mathf.CeilToInt(_ui2dsp.sprite2D.textureRect.height * rate)
            );
        }
    }

    /// <summary>
    /// yの座標から降順でソート
    /// </summary>
    /// <param name="_sp"></param>
    /// <returns></returns>
    public static Transform[] SortByLocalPositionY(Transform[] _sp)
    {
        // Bubble sort in place on the caller's array, largest y first, and the same array is
        // returned. A pass with no swap ends the loop early. Example: y values 1,3,2 become 3,2,1.
        for (int a = 0; a < _sp.Length; ++a)
        {
            bool end = true;
            for (int b = 0; b < _sp.Length - 1; ++b)
            {
                //入れ替え
                if (_sp[b].localPosition.y < _sp[b + 1].localPosition.y)
                {
                    var temp = _sp[b];
                    _sp[b] = _sp[b + 1];
                    _sp[b + 1] = temp;
                    end = false;
                }
            }
            if (end)//もし回し切ってたら
                break;
        }
        return _sp;
    }

    /// <summary>
    /// 名前指定で同名が登録せれている場合は最初に見つけたスプライトを返す。
    /// </summary>
    /// <param name="_sprites">スプライト数</param>
    /// <param name="_name">名前</param>
    /// <returns></returns>
    public static Sprite SerchSpriteByName(Sprite[] _sprites,string _name)
    {
        foreach (var s in _sprites)
        {
            if (s.name == _name)
            {
                return s;
            }
        }
        return null;
    }

    public static GameObject[] SerchActiveObjectsByName(Transform _trans,string _name)
    {
        List<GameObject> str = new List<GameObject>();
        //親のobjectから検索
        for(int a=0;a<_trans.childCount;++a)
        {
            // IndexOf makes this a substring test on direct children, so "Enemy" also matches
            // "Enemy10". Only children with activeSelf true are kept, in sibling order.
            if (_trans.GetChild(a).name.IndexOf(_name) > -1)
            {
                if (_trans.GetChild(a).gameObject.activeSelf)
                    str.Add(_trans.GetChild(a).gameObject);
            }
        }
        return str.ToArray();
    }

    public static GameObject SerchNonActiveObjectByName(Transform _trans, string _name)
    {
        for (int a = 0; a < _trans.childCount; ++a)
        {
            if (_trans.GetChild(a).name == _name)
            {
                if (_trans.GetChild(a).gameObject.activeSelf == false)
                    return _trans.GetChild(a).gameObject;
            }
        }
        Logger.Log(" _trans.childCount : " + _trans.childCount);
        return null;
    }


    public static GameObject GetUseEffect(string _effect_parent)
    {
        Transform tps = GameObject.Find(_effect_parent).transform;
       
        // The children act as a pool: the first inactive one is activated and handed out, and it
        // is free again once deactivated. When every child is in use, the method logs an error and
        // returns null.
        for (int j = 0; j < tps.childCount; j++)
        {
            Transform p = tps.GetChild(j);
            if (p.gameObject.activeSelf == false)
            {
                p.gameObject.SetActive(true);
                return p.gameObject;
            }
        }
        Debug.LogError("_effect_parent の子エフェクトがすべて使用中です");
        return null;
    }

    public static void MovePosition(GameObject _target_object, float _x, float _y, float _time, GameObject _callback_object)
    {
        // iTween moves the object in local space on x and y over _time seconds. When the move
        // ends, it calls CompleteHandler on _callback_object and passes the moved object.
        Hashtable setting = new Hashtable();
        setting.Clear();
        setting.Add("islocal", true);
        setting.Add("easeType", iTween.EaseType.linear);
        setting.Add("x", _x);
        setting.Add("y", _y);
        setting.Add("time", _time);
        setting.Add("oncomplete", "CompleteHandler");
        setting.Add("oncompleteparams", _target_object);
        setting.Add("onCompleteTarget", _callback_object);
        iTween.MoveTo(_target_object, setting);
    }

    /// <summary>
    /// int配列から使えるやつからランダムでインデックス取得。
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public static int RandomRangeCostum(int[] _id)
    {
        // The indexes of non-zero entries are packed at the front of id_list, and ran_max counts
        // them. Example: {0,5,0,7} stores 1 and 3, ran_max becomes 2, and the method returns 2 or
        // 4.
        int[] id_list = new int[_id.Length];
        int ran_max = 0;
        for (int a = 0; a < _id.Length; ++a)
        {
            if (_id[a] != 0)
            {
                id_list[ran_max] = a;
                ++ran_max;
            }
        }
        //Lengthだとデータない部分もふくまれてしまうので有効な数でランダム値を取得
        int ran_id = UnityEngine.Random.Range(0, ran_max);
        //ランダムに算出されたベースの登録されたIDが入ってる配列から元のIDを出す。
        int id_num = id_list[ran_id] + 1;
        //+1して本来のidを返す
        return id_num;
    }

    /// <summary>
    /// trans順にSpriteのdepthを設定する
    /// </summary>
    /// <param name="_sp"></param>
    /// <param name="_base_depth"></param>
    public static void SortSpriteDepth(Transform[] _sp, int _base_depth)
    {
        // The sort reorders _sp itself. Depths then rise from _base_depth as y falls, so the
        // lowest objects get the highest depth.
        Transform[] sorted_sp = SortByLocalPositionY(_sp);
        int depth = _base_depth;
        foreach (Transform t in sorted_sp)
        {
            UI2DSprite UIsp = t.GetComponent<UI2DSprite>();
            //キャラだったら影があるので影も通す。
            if (UIsp != null)
            {
                Transform shadow = t.FindChild("Shadow");
                // Only sprites with a Shadow child are handled: the shadow gets depth and the
                // sprite depth+1, then depth steps by 2. With base 10, two such objects get 10/11
                // and 12/13; a sprite without a shadow uses no depth.
                if(shadow != null)
                {
                    shadow.GetComponent<UI2DSprite>().depth = depth;
                    UIsp.depth = depth + 1;
                    depth += 2;
                }
            }else
            {
                //背景のキャラ
                string[] body_childs = {
                            "Body/Shadow",
                            "Body/Food/RightRoot/Right",
                            "Body/Food/LeftRoot/Left",
                            "Body/BodyRoot/Body",
                            "Body/BodyRoot/Body/Weapon"
                        };
                // Each path that exists gets the next depth in list order, so Shadow ends up
                // lowest and Weapon highest; missing paths use no depth.
                for (int a = 0; a < body_childs.Length; ++a)
                {
                    Transform child = t.FindChild(body_childs[a]);
                    if (child != null)
                    {
                        SetDepth(child.GetComponent<UI2DSprite>(), depth);
                        ++depth;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Depthを入力する
    /// </summary>
    /// <param name="_ui2dsp"></param>
    /// <param name="_depth"></param>
    public static void SetDepth(UI2DSprite _ui2dsp, int _depth)
    {
        _ui2dsp.depth = _depth;
    }

    /// <summary>
    /// IDリストからフラグリストを作成する
    /// </summary>
    /// <param name="_ids"></param>
    /// <returns></returns>
    public static int[] ChangeFlagListFromIDList(int[] _ids)
    {
        // The array length is the last id, so ids must be 1-based and ascending; an id above that
        // length or below 1 throws. Example: {2,5} gives {0,1,0,0,1}.
        int[] flag_list = new int[_ids[_ids.Length - 1]];
        for (int a = 0; a < _ids.Length; ++a)
        {
            flag_list[_ids[a] - 1] = 1;
        }
        return flag_list;
    }

    /// <summary>
    /// _start番目以降の_flagに登録されているやつのidを返す。
    /// </summary>
    /// <param name="_start"></param>
    /// <param name="_flags">登録する配列</param>
    public static int GetIDInIDList(int _start, int[] _flags)
    {
        if (_start == -1)
            return -1;
        int id = -1;
        // _start is a 0-based index but the result is a 1-based id. With {0,1,0,0,1}, start 0
        // gives 2, and passing that 2 back as start gives 5. It returns -1 when no flag is set
        // from _start on.
        for (int a = _start; a < _flags.Length; ++a)
        {
            if (_flags[a] == 1)
            {
                id = a + 1;
                break;
            }
        }
        return id;
    }

    /// <summary>
    /// ボタンに設定されてあるスプライトを変更
    /// </summary>
    /// <param name="_transform"></param>
    /// <param name="_sprite"></param>
    public static void SetButtonSprite(Transform _transform, Sprite _sprite)
    {
        // The button's normal-state sprite is changed as well, so the button keeps the new image
        // when it returns to normal. Both components must be present.
        UI2DSprite ui2dsp = _transform.GetComponent<UI2DSprite>();
        ui2dsp.sprite2D = _sprite;
        UIButton btn = _transform.GetComponent<UIButton>();
        btn.normalSprite2D = _sprite;
    }

    /// <summary>
    /// フラッシュを再生させる
    /// </summary>
    /// <param name="_fileName">再生させたいファイル名</param>
    /// <returns></returns>
    public static bool PlayFlash(string _fileName, LWFAnimation.CallBackFlashAnimation _call, bool _add = true, bool _btn = true)
    {
        //フラッシュルートオブジェクトとる
        GameObject obj = GameObject.FindGameObjectWithTag("Flash");
        if (obj == null)
            Logger.Log("フラッシュルートオブジェクトがありません");
        //フラッシュラッパーオブジェクトとる
        if (obj.transform.childCount == 0)
            Logger.Log("フラッシュオブジェクトがありません");//エラー文を表示
        //フラッシュアニメオブジェクトをとる
        LWFAnimation la = obj.transform.GetChild(0).GetComponent<LWFAnimation>();
        if (la == null)
            Logger.Log("LWFAnimationがいません");
        //フラッシュアニメクラスを入れて再生
        return la.PlayFlashAnimation(_fileName, _call,_add,_btn);
    }

    /// <summary>
    /// Tweenアニメさせる
    /// </summary>
    /// <param name="_sp">再生させたいスプライト</param>
    /// <returns></returns>
    public static bool PlayTween(Sprite _sp, TweenAnimation.CallBackTweenAnimation _call,bool _useTap = true)
    {
        GameObject obj = GameObject.FindGameObjectWithTag("TweenAnim");
        if (obj == null)
            Logger.Log("TweenAnimルートオブジェクトがありません");
        if(obj.transform.childCount == 0)
            Logger.Log("TweenAnimオブジェクトがありません");//エラー文を表示
        TweenAnimation la = obj.transform.GetChild(0).GetComponent<TweenAnimation>();
        if (la == null)
            Logger.Log("TweenAnimationがいません");

        return la.PlayTweenAnimation(_sp, _call,_useTap);

    }
    
    /// <summary>
    /// パーティクルアニメさせる
    /// </summary>
    /// <param name="_tag">再生させたいパーティクル</param>
    /// <returns>終了したらtrueが返る</returns>
    public static bool PlayParticle(ParticleAnimation.NAME_TAG _tag, Vector3 _pos, ParticleAnimation.CallBackParticle _call)
    {
        GameObject parent = GameObject.FindGameObjectWithTag("ParticleAnimation");
        if (parent == null)
        {
            Logger.Log("ParticleAnimationルートオブジェクトがありません");
            return false;
        }

        if (parent.transform.childCount == 0)
        {
            Logger.Log("ParticleAnimationオブジェクトがありません");//エラー文を表示
            return false;
        }

        //アニメーション指定。
        for(int a=0;a<parent.transform.childCount;++a)
        {
            ParticleAnimation la = parent.transform.GetChild(a).GetComponent<ParticleAnimation>();
            if( la != null )
            {
                Debug.Log(la.tag);
                if (la.tag == _tag.ToString())
                {
                    //指定を名前で行う。
                    Logger.Log("PlayParticle" + _tag.ToString());
                    la.PlayParticle(_pos, _call);
                }
            }
            else
                Logger.Log("ParticleAnimationがいません");
        }
        
        return true;
    }

    /// <summary>
    /// ゲーム内のボタンを機能させてもいい状態かどうかをGameで確認
    /// </summary>
    /// <returns></returns>
    public static bool CanUseButtonGame()//ボタン使用可能かを返す
    {
        //Tween中は使用不可能。
        bool CanUse = false;
        // Buttons are usable only when the tween on the object named ITween is not moving. The
        // Flash player's isPlaying is checked only once that passes.
        TweenAnimation tween = GameObject.Find("ITween").GetComponent<TweenAnimation>();
        CanUse = !tween.isMoving;


        LWFAnimation la = GameObject.Find("Flash").GetComponent<LWFAnimation>();
        if (CanUse)//Tweenが止まっていればFlashの再生中かも確認
            CanUse = !la.isPlaying;

        return CanUse;
    }
}
