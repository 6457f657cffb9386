/*
 * Shows and hides the help popup, keeping its content object off while the popup animates and
 * resetting the scroll area to the top each time it opens.
 */
using System;
using UnityEngine;

public class HelpManager:MonoBehaviour

	{

	#region singleton_logic

	static HelpManager _instance=null;

	public static HelpManager Instance{get{

				return _instance;

			}}

	void Awake(){

		if(_instance!=null){

			return;

		}else{

			_instance=this;
		}

	}
	#endregion


	public PopupController HelpPopup;
    public GameObject contentObject;

    public tk2dUIScrollableArea helpScrollableArea;

	public void ShowHelpPopup(Action callback = null) {

        helpScrollableArea.Value = 0;
        // Content is turned on only in the show-completion callback, after which the optional
        // callback runs.
        contentObject.SetActive(false);

        HelpPopup.Show(() => {
            contentObject.SetActive(true);
            
            if (callback!=null) {
                callback();
            }

        });

	}


	public void ClosePopupButtonAction() {
		HideHelpPopup();
	}

	public void HideHelpPopup(Action callback=null){
        // Content goes off before the hide animation starts.
        contentObject.SetActive(false);
        HelpPopup.Hide(() => {

            if(callback!=null){
                callback();
            }
            
        });
    }

}
