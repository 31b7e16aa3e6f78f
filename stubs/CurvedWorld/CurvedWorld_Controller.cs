// Stand-in for Curved World's controller: the bend and bias values its shaders would read from
// it. Nothing is drawn here, so the values are only kept.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public float _V_CW_Bend_Y;
    }
}
