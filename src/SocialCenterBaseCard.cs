/*
 * Card view model that destroys any UIPanel on its own GameObject at Start.
 */
using UnityEngine;

public class SocialCenterBaseCard : ViewModelBase {


    public virtual void Start()
    {
        UIPanel panel = GetComponent< UIPanel >();

        if( panel != null )
        {
            Destroy(panel);
        }
    }

}
