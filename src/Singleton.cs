/*
 * Generic base that gives each MonoBehaviour subclass one shared instance, reached through I.
 */
using UnityEngine;

/// <summary>
/// シングルトン化するスクリプト
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T I
    {
        get
        {
            // Searches only while the cache is empty; in Unity a destroyed instance equals null,
            // so it is searched again.
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }
            return instance;
        }
    }

    public void Awake()
    {
        //インスタンスがまだ無い場合のみシーン間で保持する
        if (instance == null)
        {
            //最初はシーン間を跨げなかったですが色々試してたら直りました。
            //やったこととしてはマネージャーか、別の空オブジェクトにこれを入れて運用。
            DontDestroyOnLoad(gameObject);
        }
    }

}
