/*
 * Minimal component: one string field under a Separator passed #FFFFFF.
 */
using UnityEngine;
using LanroBex.EditorTools;

public class TestEditor : MonoBehaviour
{
    [Separator("Général", "#FFFFFF")]
    public string nom;
}
