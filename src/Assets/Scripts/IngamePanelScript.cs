/*
 * A level panel with no behaviour beyond PanelScript's own.
 */
using UnityEngine;

public class IngamePanelScript : PanelScript
{
}
