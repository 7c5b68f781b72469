/*
 * Builds and animates the reward gift box. CreateGiftBox logs an analytics event, instantiates the
 * box prefab from Resources and fills it with the gift. Cartoon and star ids load an icon prefab
 * from the GiftBox folder; every other id is treated as food and fetched from ResourceManager. The
 * Animator is driven by show, tap and hide triggers. Animation events call back into
 * OnBoxOpeneEvent and the sound method.
 */
using System.Collections.Generic;
using Dramevio.Common.Resources;
using UnityEngine;

public class GiftBoxController : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private Transform _giftContainer;
    [SerializeField] private Camera _camera;

    private GameObject _gifGO;

    private const string RESOURCES_BOX = "GiftBox/";

    private const string TAP_KEY = "tap";
    private const string SHOW_KEY = "show";
    private const string HIDE_KEY = "hide";
    private const string STAR_BOOL = "star";

    public bool IsOpened { get; set; }

    public Transform GiftTransform
    {
        get
        {
            return _gifGO.transform;
        }
    }

    public Camera LocalCamera
    {
        get
        {
            return _camera;
        }
    }

    public string CurrentGift { get; set; }

    public static GiftBoxController CreateGiftBox(string giftID)
    {
        string eventId = "RewardID";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Reward", giftID);
        Dramevio.AnalyticsService.SendEvent(eventId, parameters);

        GiftBoxController giftBox = null;
        // Returns null if the box prefab or its GiftBoxController component is missing.
        GameObject prefab = Resources.Load<GameObject>(RESOURCES_BOX + "reward_screen");
        if (prefab != null)
        {
            GameObject go = Instantiate(prefab);
            giftBox = go.GetComponent<GiftBoxController>();
            if (giftBox != null)
            {
                giftBox.Init(giftID);
                giftBox.CurrentGift = giftID;
            }
        }
        return giftBox;
    }

    private void Init(string giftID)
    {
        if (RewardScreenNew.IsNotFood(giftID))
        {
            CreateCustomIcon(giftID);
        }
        else
        {
            CreateGift(giftID);
        }

        if (RewardScreenNew.IsStar(giftID))
        {
            // The star bool stays set on this Animator; each box is a fresh instance, so it never
            // needs clearing.
            _animator.SetBool(STAR_BOOL, true);            
        }

        Show();

        // Stays false until the opening animation fires OnBoxOpeneEvent.
        IsOpened = false;
    }

    public void Show()
    {
        _animator.SetTrigger(SHOW_KEY);
    }

    public void Hide()
    {
        _animator.SetTrigger(HIDE_KEY);
    }

    public void Tap()
    {
        _animator.SetTrigger(TAP_KEY);
    }

    private void CreateCustomIcon(string id)
    {
        GameObject iconPrefab = Resources.Load<GameObject>(RESOURCES_BOX + id);
        _gifGO = Instantiate(iconPrefab);
        _gifGO.transform.SetParent(_giftContainer, false);
    }

    private void CreateGift(string giftID)
    {
        GameObject giftPrefab = ResourceManager.Instance.GetResourceValue<GameObject>(giftID);
        _gifGO = Instantiate(giftPrefab);
        if (_gifGO != null)
        {
            Debug.Log("instantinate " + _gifGO.name);
            _gifGO.transform.parent = this.transform;
            Renderer[] rendsAll = _gifGO.GetComponentsInChildren<Renderer>(true);

            foreach (Renderer r in rendsAll)
            {
                foreach (Material mat in r.materials)
                {
                    string shaderName = mat.shader.name;
                    // Each material is reassigned the shader found by the same name, so it uses
                    // the shader instance available here; a name not found keeps its old shader
                    // and only logs a warning.
                    Shader fixedShader = (Shader.Find(shaderName));
                    if (fixedShader != null)
                    {
                        mat.shader = fixedShader;
                    }
                    else
                    {
                        Debug.LogWarning("unable to refresh shader: " + shaderName + " in material " + mat.name);
                    }
                }
            }

            // Passing true keeps the world pose it got under the box root, and the layer is then
            // copied to every child so all of them match the box.
            _gifGO.transform.SetParent(_giftContainer, true);
            SetLayer(_gifGO, gameObject.layer);

            FoodPresetController fpc = _gifGO.GetComponent<FoodPresetController>();
            fpc.SetPreset(FeeadingMiniGameScene.BasketType.Small);
        }
    }

    // used as animation clip events
    public void OnBoxOpeneEvent()
    {
        // Once true, RewardScreenNew's next overlay tap closes the screen instead of tapping.
        IsOpened = true;
    }

    public void PlaySound_GiftReaction1()
    {
        App.Instance.SoundPlayer.PlaySound("sfx/reward_screen_gift_reaction_1");
    }

    private void SetLayer(GameObject go, int layerNumber)
    {
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }
}
