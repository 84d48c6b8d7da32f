/*
 * Empty component with no fields or behaviour; attaching it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Button_UI : MonoBehaviour
{

}
