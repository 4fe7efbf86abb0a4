/*
 * Plays a particle effect made of child particle systems. PlayParticle places and activates the
 * children and remembers a callback. Update watches the children, and as soon as any one has died,
 * EndParticle runs the callback and deactivates everything again.
 */
using UnityEngine;

public class ParticleAnimation : MonoBehaviour {
    public enum NAME_TAG {
        ClearParticle,
        MissParticle
    }
    public delegate void CallBackParticle();
    private CallBackParticle endCallBack;
    public bool isMoving = false;
    Vector3 defaultPoint = new Vector3(0.0f, 0.0f, 0.0f);

    // Use this for initialization
    void Start () {
        

    }
	
	// Update is called once per frame
	void Update () {
        // Every direct child must carry a ParticleSystem, or GetComponent returns null here.
        if ( !isMoving ) return;
        for ( int i = 0; i < this.transform.childCount; i++ ) {
            Transform child = this.transform.GetChild( i );
            if ( !child.GetComponent<ParticleSystem>().IsAlive() ) {
                this.EndParticle();
				break;
            }
        }
	}
    public bool PlayParticle( Vector3 _vec, CallBackParticle _call ) {
        Logger.Log( " moving : " + isMoving + " _vec : " + _vec );
        // A call made while the effect is playing only moves and restarts the first child. It
        // keeps the earlier callback and returns false.
        if ( isMoving ) {
            this.transform.GetChild( 0 ).localPosition = _vec;
            ParticleSystem Setter = transform.GetChild(0).GetComponent<ParticleSystem>();
            Setter.Stop( true );
            Setter.Play( true );
            return false;
        }
        isMoving = true;
        endCallBack = _call;
        // Activates children up to three levels deep. The inner loops repeat for every outer
        // child, so the activation is redone childCount times.
        for ( int i = 0; i < this.transform.childCount; i++ ) {
            Transform child = this.transform.GetChild( i );
            child.localPosition = _vec;
            for ( int q = 0; q < this.transform.childCount; q++ ) {
                Transform q_child = this.transform.GetChild( q );
                q_child.gameObject.SetActive( true );
                Logger.Log( "true : " + q_child.name );
                for ( int w = 0; w < q_child.childCount; w++ ) {
                    Transform w_child = q_child.GetChild( w );
                    w_child.gameObject.SetActive( true );
                    Logger.Log( "true : " + w_child.name );
                    for ( int e = 0; e < w_child.childCount; e++ ) {
                        Transform e_child = w_child.GetChild( e );
                        e_child.gameObject.SetActive( true );
                        Logger.Log( "true : " + e_child.name );
                    }
                }
            }
        }

        return true;
    }
    public void EndParticle() {
        // The callback runs before the reset, and it is not cleared afterwards.
        if ( endCallBack != null ) {
            endCallBack();
        }
        this.transform.localPosition = defaultPoint;
        isMoving = false;
        for ( int i = 0; i < this.transform.childCount; i++ ) {
            Transform child = this.transform.GetChild( i );
            child.gameObject.SetActive( false );

            Logger.Log( "true : " + child.name );
            for ( int q = 0; q < child.childCount; q++ ) {
                Transform q_child = child.GetChild( q );
                q_child.gameObject.SetActive( false );
                Logger.Log( "true : " + q_child.name );
                for ( int e = 0; e < q_child.childCount; e++ ) {
                    Transform e_child = q_child.GetChild( e );
                    e_child.gameObject.SetActive( false );
                    Logger.Log( "true : " + e_child.name );
                }
            }
        }
    }
}
