/*
 * Declares loads of story assets by name. Each method hands its result to a callback instead of
 * returning it, so an implementation can finish later. Characters, stickers and chat frames each
 * have a GameObject form and a separate Sprite form, while backgrounds, pictures, avatars and
 * bubble decor come only as sprites.
 */
using System;
using UnityEngine;

/// <summary>
/// The story asset loads the room preloader asks for.
/// </summary>
public interface AssetsLoader
{
    void LoadAvatar(string name, Action<Sprite> callback);

    void LoadBG(string name, Action<Sprite> callback);

    void LoadBGM(string name, Action<AudioClip> callback);

    void LoadCG(string name, Action<Sprite> callback);

    void LoadMiniCG(string name, Action<Sprite> callback);

    void LoadCharacter(string name, Action<GameObject> callback);

    void LoadCharacterSprite(string name, Action<Sprite> callback);

    void LoadSound(string name, Action<AudioClip> callback);

    void LoadSticker(string name, Action<GameObject> callback);

    void LoadStickerSprite(string name, Action<Sprite> callback);

    void LoadChatFrame(string name, Action<GameObject> callback);

    void LoadChatFrameSprite(string name, Action<Sprite> callback);

    void LoadChatBubbleDecor(string name, Action<Sprite> callback);
}
