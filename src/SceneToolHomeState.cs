/*
 * Holds an editor controller, resource loader, dialog builder and addressables bundle, all set
 * once by the constructor and exposed read-only, together with an avatar-name setting that starts
 * non-dynamic with an empty name and changes only through its two setters.
 */
using System;
using Dml.AddressableAssets;
using UnityEngine;

public class SceneToolHomeState : ISceneState
{
  #region Models
  public struct StoryAvatarInfo
  {
    public string id;
    public string name;
  }

  public struct StoryInfo
  {
    public string name;
    public StoryAvatarInfo avatar;
  }

  #endregion

  public ResourceLoader ResoruceLoader { get; private set; }
  public DialogBuilder DialogBuilder { get; private set; }
  public EditorController Controller { get; private set; }
  public Dml.AddressableAssets.Addressables InternalBundle { get; private set; }

  public bool DynamicAvatarName { get; private set; }

  public string AvatarName { get; private set; }

  public SceneToolHomeState(EditorController editorController, ResourceLoader resourceLoader, DialogBuilder dialogBuilder, Dml.AddressableAssets.Addressables internalBundle)
  {
    this.ResoruceLoader = resourceLoader;
    this.DialogBuilder = dialogBuilder;
    this.Controller = editorController;
    this.InternalBundle = internalBundle;

    this.DynamicAvatarName = false;
    this.AvatarName = "";
  }

  public void SetIsDynamicAvatarName(bool dynamic)
  {
    this.DynamicAvatarName = dynamic;
  }
  public void SetAvatarName(string name)
  {
    this.AvatarName = name;
  }

  /// <summary>
  /// There is nothing to release, so the callback runs at once; a null callback is allowed and
  /// simply skipped.
  /// </summary>
  public void OnCleanup(System.Action callback)
  {
    callback?.Invoke();
  }
}
