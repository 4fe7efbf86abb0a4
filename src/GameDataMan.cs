/*
 * Loads, saves and holds the game's data objects as JSON through LitJson, as one instance that
 * persists across scenes. Each DATA_TAG name, plus an optional id, is the storage key. LoadData
 * reads that key from PlayerPrefs or from a text asset under Resources/Data, and SaveData writes
 * to the same name. Loaded objects are held in memory by tag through SetData and GetData. Awake
 * fills that store with the stage master and the player data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

[AddComponentMenu("MyScript/singleton/SaveDataN")]
public class GameDataMan : Singleton<GameDataMan>
{
    //■Enumに追加するたびにセーブする項目が増えるよ！


    public enum DATA_TAG
    {
        OPTION_DATA,
        CARD_MASTER,
        STAGE_MASTER,
        PLAYER_DATA,
        POSITION_DATA,
        SaveTest,
        POPUPDATA,

        BACK_SCENE,
    }

    //これ追加したらStart関数でロードを呼ばなきゃいかんよ！
    public class BackSceneParam
    {
        public string sceneName = string.Empty;
    }


    //デバックモードを使うか
    public bool purcha_ready;

    public bool debug_stage;

    public bool debug_buy;
    //ゲーム内でバナー非表示機能
    [HideInInspector]
    public bool editMode;
    [HideInInspector]
    public int saveDataID;

    public string purcha_cost = "999999";

    //ステージ解除記憶変数
    public int stage = 1;

    //購入時に起動する
    [HideInInspector]
    public int MustChargeStage = 21;

    //フリック機能フラグ
    [HideInInspector]
    public bool useFlick;


    Dictionary<string, object> holdDataObjects = new Dictionary<string, object>();

    //セーブデータの拡張子
    public static string SAVE_NAME_EXT = ".txt";

    // Use this for initialization
    void Awake()
    {
        if (this != Singleton<GameDataMan>.I)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        base.Awake();

        LitJson.JsonExtend.AddExtentds();

        DataAllLoad();
    }

    void DataAllLoad()
    {
        // The stage master comes from the Resources asset named STAGE_MASTER99, while player data
        // comes from the PlayerPrefs key PLAYER_DATA.
        StageMaster data_ = LoadData<StageMaster>(DATA_TAG.STAGE_MASTER, false, "99");
        SetData(data_, DATA_TAG.STAGE_MASTER);

        PlayerData PD = LoadData<PlayerData>(DATA_TAG.PLAYER_DATA);

        if (debug_buy)
        {
            PD.BuyStage = true;
        }

        SetData(PD, DATA_TAG.PLAYER_DATA);
    }


    bool UsePlayerPrefs(bool useplayerprefs)
    {
        if (useplayerprefs)
        {
            return true;
        }
        return false;
    }


    public T LoadData<T>(DATA_TAG fileTag, bool useplayerprefs = true, string id = "") where T : new()
    {
        T data = default(T);
        string fileName = fileTag.ToString();
        if (id != string.Empty)
            fileName += id;

        if (UsePlayerPrefs(useplayerprefs))
        {
            string json = PlayerPrefs.GetString(fileName, string.Empty);
            if (json != string.Empty)
                data = JsonMapper.ToObject<T>(json);
        }
        else
        {
            //Resources以降のpath
            string resourcePath = "Data/" + fileName;

            //拡張子を外したファイル名でロードしています。
            TextAsset aText = Resources.Load(resourcePath) as TextAsset;
            if (aText)
            {
                //json解析して返す
                data = JsonMapper.ToObject<T>(aText.text);
            }
        }

        // A missing key, a missing asset or JSON that maps to null all give a new T(), so callers
        // get no null back.
        if (data == null)
        {
            data = new T();
        }

        return data;
    }


    public void SaveData<T>(T data, DATA_TAG fileTag, bool useplayerprefs = true, string id = "")
    {
        if (data == null)
            return;

        string json = JsonMapper.ToJson(data);
        string fileName = fileTag.ToString();
        if (id != string.Empty)
            fileName += id;

        if (UsePlayerPrefs(useplayerprefs))
        {
            //PlayerPrefsに保存。
            Logger.Log("Save : " + json);
            PlayerPrefs.SetString(fileName, json);
            PlayerPrefs.Save();
        }
        else
        {
            //PlayerPrefsじゃなかった場合はテキファイに保存。
            fileName += SAVE_NAME_EXT;
            // Writes UTF-16 text to the Resources/Data folder under Application.dataPath, the
            // folder LoadData's Resources.Load reads from, with the .txt extension added.
            string filepath = Application.dataPath + "/Resources/Data/" + fileName;
            Logger.Log(filepath);
            StreamWriter stw = new StreamWriter(filepath, false, Encoding.Unicode);
            stw.WriteLine(json);
            stw.Flush();
            stw.Close();
        }
    }

    void LoadData()
    {
        Debug.Log("Complete LoadMasterData");
    }





    public void SetData<T>(T dataObject, DATA_TAG tag)
    {
        // Replaces any object already held under the same tag.
        holdDataObjects[tag.ToString()] = dataObject;

    }

    public T GetData<T>(DATA_TAG tag) where T : new()
    {
        if (holdDataObjects.ContainsKey(tag.ToString()) == false)
        {
            // A missing tag gives a fresh object that is not stored, so changes to it are lost
            // unless it goes through SetData. A held object of another type makes the cast throw.
            return new T();
        }

        return (T)holdDataObjects[tag.ToString()];
    }


    public void DeleteData(DATA_TAG tag)
    {
        holdDataObjects.Remove(tag.ToString());
    }
}
