using UnityEngine;

public class CCameraShadow : MonoBehaviour
{
    Camera m_ParentCam;
    Camera m_ThisCam;

    // Use this for initialization
    void Start()
    {
        // A Camera on the parent is required. Its field of view is copied every frame so both
        // cameras zoom together.
        m_ParentCam = transform.parent.gameObject.GetComponent<Camera>();
        m_ThisCam = camera;
    }

    // Update is called once per frame
    void Update()
    {
        m_ThisCam.fieldOfView = m_ParentCam.fieldOfView;
    }
}
