/*
 * Inspector showcase component: its fields and one private method carry LanroBex.EditorTools
 * attributes for separators, info boxes, conditional display, foldouts, tabs and a button, and
 * hold no runtime logic beyond a log call.
 */
using UnityEngine;
using LanroBex.EditorTools;

public class EditorExampleFull : MonoBehaviour
{
    [Separator("Général", "#FFFFFF")]
    public string nom;

    [InfoBox("Ce champ contrôle si les options avancées s'affichent.")]
    public bool afficherOptionsAvancees = true;

    /// <summary>
    /// The ShowIf argument matches the field name afficherOptionsAvancees, so renaming either means
    /// updating the other.
    /// </summary>
    [ShowIf("afficherOptionsAvancees")]
    public int niveauDetail;

    [FoldoutGroup("Effets Visuels")]
    public bool activerFX;

    [FoldoutGroup("Effets Visuels"), ShowIf("activerFX")]
    public float intensiteFX;

    [FoldoutGroup("Effets Visuels"), ShowIf("activerFX"), SpriteIcon("Logo")]
    public Color couleurFX;

    [TabGroup("Réglages", "Audio")]
    public float volumeMusique;
    [TabGroup("Réglages", "Audio")]
    public float volumeEffets;

    [TabGroup("Réglages", "Gameplay")]
    public float vitesseJeu;
    [TabGroup("Réglages", "Gameplay")]
    public bool modeHardcore;

    [Button("Afficher un message")]
    private void DireBonjour()
    {
        Debug.Log("Salut Marcel !");
    }
    [Separator("Actions", "#FFFFFF")]
    public bool dummy = true;
}
