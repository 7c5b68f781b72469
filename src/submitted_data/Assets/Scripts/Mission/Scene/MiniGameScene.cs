/*
 * Scene subtype holding inspector-set minigame settings (an ID, a loading flag, a local UI objects
 * reference) and a list of available object names that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Dramevio.Core;

public class MiniGameScene : global::Dramevio.Core.Scene
{
    [SerializeField]
    private string _minigameID = string.Empty;
    public string MinigameID { get { return _minigameID; } }

    protected List<string> _availableObjects = new List<string>();
    /// <summary>
    /// Returns the list itself, so callers can change its contents.
    /// </summary>
    public List<string> AvailableObjects { get { return _availableObjects; } }

    [SerializeField]
    private Dramevio.PreSchool.LocalUIObjects _localUIObjects;

    [SerializeField]
    private bool _isNeedLoading = true;
    public bool IsNeedLoading {  get { return _isNeedLoading; } }
}
