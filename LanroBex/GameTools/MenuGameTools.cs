/*
 * Declares a Unity component with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace LanroBex.GameTools
{
    public class MenuGameTools : MonoBehaviour
    {
    }
}
