/*
 * Flips the texture on this object's mesh horizontally once at start: every UV keeps its v and its
 * u becomes 1 − u, so (0.25, 0.7) becomes (0.75, 0.7).
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // get the uvs of the mesh of our mesh filter component attached to this gameobject
        Vector2[] uv = transform.GetComponent<MeshFilter>().mesh.uv;
        // alter u of all uv vertices
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i] = new Vector2(1 - uv[i].x, uv[i].y);
        }
        // set the new uv coordinates
        transform.GetComponent<MeshFilter>().mesh.uv = uv;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
