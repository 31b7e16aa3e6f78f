// Stand-in for Curved World's controller: the bend and bias values its shaders would read from
// it. Nothing is drawn here, so the values are only kept.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public Transform pivotPoint;
        public float _V_CW_Bend_X;
        public float _V_CW_Bend_Y;
        public float _V_CW_Bend_Z;
        public float _V_CW_Bias_X;
        public float _V_CW_Bias_Y;
        public float _V_CW_Bias_Z;
    }
}
