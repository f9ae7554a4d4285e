/*
 * Derives from UIBase with empty create and show hooks, adding no behaviour.
 */
using UnityEngine;

public class UIModule : UIBase
{
    protected override void OnCreate(object param1)
    {
        

    }

    protected override void OnShow(object param1)
    {
        
    }
}
