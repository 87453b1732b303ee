/*
 * Turns taps on a crop object into seeding, harvesting or fast-finish actions, chosen by the state
 * its GenericCropStage holds. OnTouch only handles tap gestures, and in visit mode a tap only
 * shows the fast-finish prompt. The static helpers scan every world entity in the crop group. One
 * replays a tap on the first crop still waiting, and the other checks whether any crop carries a
 * given crop id.
 */
using UnityEngine;
using Wellezo.Core.Util;
using System.Collections.Generic;

public class GenericCrop : SVTouchBehavior
{
    public GenericCropStage     cropMillStage;
    public FastFinish           cropFastFinish;

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if (gesture == null)
        {
            return false;
        }

        if (!(gesture is SVTapEvent))
        {
            return false;
        }

        if(SVGameManager.VisitMode)
        {
            ShowFastFinishPrompt();

            // Returns false even though a prompt may have been shown, so the tap is reported as
            // unhandled.
            return false;
        }

        switch (cropMillStage.CurrentState) {
            case GenericCropState.Idle:
                SeedIdleCrop();
                break;
            case GenericCropState.Grown:
                HarvestCompleteCrop();
                break;
            // Every state other than Idle and Grown falls through to the fast-finish prompt.
            default:
                ShowFastFinishPrompt();
                break;
        }

        return true;
    }   

    private void ShowFastFinishPrompt()
    {
        FastFinishParams params_ = cropMillStage.GetFastFinishParams;
        string prefabPath = cropMillStage.GetFastFinishPrefabPath; 

        // Without fast-finish parameters nothing is shown. An empty prefab path falls back to the
        // default pick-window prefab.
        if (params_ != null)
        {
            cropFastFinish.Setup(params_);

            if (!string.IsNullOrEmpty(prefabPath))
            {
                cropFastFinish.ShowFastFinishPrompt(prefabPath);
            }
            else
            {
                cropFastFinish.ShowFastFinishPrompt("UIPrefabFolder/PickWindowFastFinish");                
            }
        }
    }

    private void SeedIdleCrop()
    {    
        SeedDragController.Instance.EnterInteractionMode(gameObject, SeedDragController.SeedDragToolTypes.SEED);
    }

    private void HarvestCompleteCrop()
    {   
        SeedDragController.Instance.EnterInteractionMode(gameObject, SeedDragController.SeedDragToolTypes.HARVEST);
    }

    public static void RaiseFastFinishComplete()
    {
        HashSet<GameObject> cropObjects = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);

        foreach (GameObject tmpCropObject in cropObjects)
        {
            GenericCropStage crop = tmpCropObject.GetComponent<GenericCropStage>();

            // Only crops with a positive wait time qualify. The loop stops after a simulated tap
            // on the first one that also has a GenericCrop, so at most one crop is tapped.
            if ( crop != null && crop.GetWaitTime() > 0)
            {
                GenericCrop cropMill = tmpCropObject.GetComponent<GenericCrop>();

    
                if (cropMill != null)
                {
                    cropMill.OnTouch(new SVTapEvent(new TapGesture()));
                    break;
                }
            }   
        }
    }

    public static bool HasPlanted(string cropId)
    {
        HashSet<GameObject> cropObjects = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);       

        foreach (GameObject tmpCropObject in cropObjects)
        {
            GenericCropStage crop = tmpCropObject.GetComponent<GenericCropStage>();

            // Crops with a null or empty id are skipped, so an empty cropId never matches.
            if (crop != null && !string.IsNullOrEmpty(crop.GetCropId()) && crop.GetCropId() == cropId)
            {
                return true;
            }
        }

        return false;    
    }
  }
