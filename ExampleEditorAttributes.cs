/*
 * Demonstration component whose fields exist mainly to be drawn by LanroBex.EditorTools
 * attributes: styled header and footer boxes, separators, tag selectors, tabs, foldouts, a min-max
 * range, a progress bar and a conditional message. Fields such as audioHeader and footerDummy
 * serve only as anchors for their attribute.
 */
using UnityEngine;
using LanroBex.EditorTools;

public class ExampleEditorAttributes : MonoBehaviour
{
    [StyledBox("🔊 Audio Settings", "logo", "#1E90FF", false, false, "#FFFFFF", TextAnchor.MiddleCenter)]
    public string audioHeader;

    [Separator("🌧️ Réglages Pluie", "#000000", TextAnchor.MiddleCenter)]
    public float rainAmount;

    [Separator("Icône Sprite")]
    [SpriteIcon("logo", 24)]
    public int valeurAvecIcone;

    [Separator("Sélecteurs")]
    [TagSelector(false)]
    public string tagPerso;
    [TagSelector(true)]
    public string tagDefault;

    [TabGroup("Réglages", "Audio")]
    public bool mute;

    [StyledBox("⚓ Merci pour le test !", backgroundColor: "#CCCCCC", isFooter: true, showProperty: false, height: 20, iconSize: 20)]
    public string footerDummy;

    [InfoBox("Ce champ est une couleur avec aperçu."), ColorPreview(30)]
    public Color previewColor = Color.cyan;

    [FoldoutGroup("Valeurs Numériques"), MinMaxSlider(0, 100)]
    public Vector2 plage = new Vector2(10, 90);

    [FoldoutGroup("Valeurs Numériques1"), ProgressBar("Progression", 100)]
    public float progress = 75f;

    [Separator("Affichage Conditionnel")]
    public bool afficherMessage = true;

    /// <summary>
    /// ShowIf names the afficherMessage field by string, so the two must be renamed together.
    /// </summary>
    [ShowIf("afficherMessage"), InfoBox("Ce message ne s'affiche que si la case au-dessus est cochée.")]
    public string message = "Visible conditionnellement";

    [Separator("Groupes par onglets")]
    [TabGroup("Réglages", "Audio")] public float volume = 0.8f;
    [TabGroup("Réglages", "Graphisme")] public int resolution = 1080;
    [TabGroup("Réglages", "Graphisme")] public bool fullscreen = true;
}
