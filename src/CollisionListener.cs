/*
 * Forwards Unity's collision-enter events to every CollisionFunc delegate that other objects add
 * through Register and remove through UnRegister.
 */
using UnityEngine;

public class CollisionListener : MonoBehaviour {

    private CollisionFunc callbacks;

    public void Register( CollisionFunc func ) {
        if ( null != callbacks ) {
            callbacks += func;
        } else {
            callbacks = func;
        }
    }
    public void UnRegister( CollisionFunc func ) {
        if( null != callbacks ) {
            callbacks -= func;
        }
    }
	private void OnCollisionEnter( Collision collision ) {
        if ( null != callbacks ) {
            callbacks(collision);
        }
	}
}
