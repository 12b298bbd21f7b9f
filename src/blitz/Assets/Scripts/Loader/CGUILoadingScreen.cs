using UnityEngine;

// The loading screen widget group of the loader scene (CLoaderScene.m_LoadingScr). The loader drives its texts, background and
// progress bar itself; the scripts ask nothing of this component.
public class CGUILoadingScreen : MonoBehaviour
{
}
