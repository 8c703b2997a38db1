using UnityEngine;
using LanroBex.EditorTools;

/// <summary>
/// Sample component for the inspector; its members are only laid out by LanroBex.EditorTools
/// attributes and hold no game logic.
/// </summary>
public class EditorExampleExtended : MonoBehaviour
{
    /// <summary>
    /// MinMaxSlider keeps both components of this Vector2 within 0 to 100.
    /// </summary>
    [Separator("Min Max Slider")]
    [MinMaxSlider(0, 100)]
    public Vector2 plageValeurs;

    [Toggle("Activer FX")]
    private void ActiverEffets(bool actif)
    {
        Debug.Log("Effets FX actifs : " + actif);
    }

    [Separator("Progression")]
    [ProgressBar("Énergie", 100)]
    public float energie = 50f;
    
    [Separator("Prévisualisation")]
    [ColorPreview(30)]
    public Color couleurObjet = Color.cyan;

    [Separator("Action dynamique")]
    public bool activerToggle = true;
}
