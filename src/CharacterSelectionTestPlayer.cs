/*
 * Another concrete, empty subclass, so it behaves exactly like a UI Toggle.
 */
using UnityEngine;

public class CharacterSelectionTestPlayer : CharacterSelectionButtonFactory
{
}
