/*
 * Abstract Toggle subclass with no members, so derived types keep plain Toggle behaviour
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class CharacterSelectionButtonFactory : Toggle
{

}
