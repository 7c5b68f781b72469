/*
 * Activates one of three preset food layouts chosen by basket size and returns the PickedFood
 * components found under it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FoodPresetController:MonoBehaviour
{
    [SerializeField]List<GameObject> _presets;

    public List<PickedFood> SetPreset(FeeadingMiniGameScene.BasketType baskeType)
    {
        GameObject preset;
        switch(baskeType)
        {
            case FeeadingMiniGameScene.BasketType.Small:
                preset = _presets[0];
                _presets[0].SetActive(true);
                break;
            case FeeadingMiniGameScene.BasketType.Medium:
                preset = _presets[1];
                _presets[1].SetActive(true);
                break;
            case FeeadingMiniGameScene.BasketType.Large:
                preset = _presets[2];
                _presets[2].SetActive(true);
                break;
            // Small, Medium and Large map to indices 0, 1 and 2, and any other value falls back to
            // 0. Other presets are never deactivated here.
            default:
                preset = _presets[0];
                _presets[0].SetActive(true);
                break;
        }

        // The preset is activated before the search because GetComponentsInChildren skips inactive
        // objects by default.
        return preset.GetComponentsInChildren<PickedFood>().ToList();
    }
}
