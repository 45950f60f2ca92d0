/*
 * On each left click, advances the motion and face queues of every active, enabled SimpleModel
 * found at Start; models added later are not included.
 */
using UnityEngine;
using UnityEngine.UI;

using Main;
using Main.Live2D.v2;

namespace Develop
{
public class Live2DTest : MonoBehaviour {
    protected SimpleModel[]     _models = null;

    private void Start()
    {
        _models = FindObjectsOfType<SimpleModel>();
    }

    private void Update()
    {
		if ( Input.GetMouseButtonDown( 0 ) )
		{
            for ( int i = 0, l = _models.Length; i < l; i++ )
            {
                var model = _models[ i ];

                if ( ! model.isActiveAndEnabled ) {
                    continue;
                }

                model.motionQueue.Next();
                model.faceQueue.Next();
            }
		}
    }
}
}
