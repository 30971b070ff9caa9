/*
 * Clears the intervention through PTInterventionSystem, then closes this dialog.
 */
using UnityEngine;

public class UIDialog_Intervention : PTUIDialogBase
{
    public void CloseAndClearIntervention()
    {
        PTInterventionSystem.ClearIntervention();
        Close();
    }
}
