/*
 * Decodes command strings in three formats into room commands and passes them to a
 * RoomResourcePreloader, forwarding the caller's callback to its completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class RoomResourcePreloadHelper
{
    public static void PreloadNovel(RoomResourcePreloader preloader, Action callback, params string[] data)
    {
        NovelCommand novelCommand = new NovelCommand();

        // Each string gets its own Preload call, so the callback is passed once per string. The
        // single NovelCommand receives the commands of every string before each SetupCommand.
        foreach (string code in data)
        {
            List<RoomCommand.ICommand> commands = RoomCommand.Decoder.NovelDecode(code, x => x);
            
            foreach (RoomCommand.ICommand command in commands)
            {
                novelCommand.AssignCommand(command);
            }
            novelCommand.SetupCommand();
            
            preloader.Preload(novelCommand.GetCommand(), () =>
            {
                callback?.Invoke();
            });
        }
    }

    public static void PreloadChat(RoomResourcePreloader preloader, Action callback, params string[] data)
    {
        List<RoomCommand.ICommand> commands = new List<RoomCommand.ICommand>();
        
        // Commands from all strings go into one list, so a single Preload call covers them and the
        // callback is handed over once; with no strings the list is empty.
        foreach (string code in data)
        {
            commands.AddRange(RoomCommand.Decoder.ChatDecode(code, x => x).ToList());
        }
        
        preloader.Preload(commands, () =>
        {
            callback?.Invoke();
        });
    }

    public static void PreloadLightNovel(RoomResourcePreloader preloader, Action callback, params string[] data)
    {
        List<RoomCommand.ICommand> commands = new List<RoomCommand.ICommand>();
        
        foreach (string code in data)
        {
            commands.AddRange(RoomCommand.Decoder.LightNovelDecode(code, x => x).ToList());
        }
        
        preloader.Preload(commands, () =>
        {
            callback?.Invoke();
        });   
        
    }
}
