/*
 * Returns 1 when the character's grounded state equals TrueOnGrounded and 0 otherwise, without
 * using a curve; with TrueOnGrounded false it scores being airborne.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Util Consideration/My player is grounded")]
public class UC_MyCharacterIsGrounded : UtilityConsideration
{
    public bool TrueOnGrounded;
    public override float CalculateUtilty(UtilityContext context)
    {
        if (context.MyCharacter == null)
        {
            Debug.Log("Calcutility, UC_MyCharacterIsGrounded, no my character set");
            return 0;
        }

        float newValue = 0;

        if (context.MyCharacter.playerMachine.IsCharacterGrounded() == TrueOnGrounded)
        {
            newValue = 1;
        }

        return newValue;
    }
}
