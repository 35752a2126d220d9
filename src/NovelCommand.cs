using System.Collections.Generic;
using System.Linq;
using RoomCommand;

/// <summary>
/// Follows the commands of a story as they are assigned and keeps the scene they leave: the latest
/// background, foregrounds, CG, image, music, the character in each slot and the message or choice
/// on screen. SetupCommand turns that scene into the commands that rebuild it.
/// </summary>
public class NovelCommand
{
    BGCommand bg;
    FGCommand fg;
    FGMiniCommand fgMini;
    CGCommand cg;
    NovelImageCommand image;
    MusicCommand music;
    readonly NovelCharacterCommand[] characters = new NovelCharacterCommand[3];
    ICommand dialog;

    List<ICommand> commands = new List<ICommand>();

    /// <summary>
    /// A command that clears something (an "empty" value, hide) removes it from the scene.
    /// </summary>
    public void AssignCommand(ICommand command)
    {
        switch (command)
        {
            case BGCommand cm:
                bg = cm.IsEmpty ? null : cm;
                break;
            case FGCommand cm:
                fg = cm.IsEmpty ? null : cm;
                break;
            case FGMiniCommand cm:
                fgMini = cm.IsEmpty ? null : cm;
                break;
            case CGCommand cm:
                cg = cm.IsEmpty ? null : cm;
                break;
            case NovelImageCommand cm:
                image = cm.IsEmpty ? null : cm;
                break;
            case MusicCommand cm:
                music = cm.IsEmpty ? null : cm;
                break;
            case NovelCharacterCommand cm:
                characters[(int)cm.PositionSlot] = cm.IsEmpty ? null : cm;
                break;
            case NovelMessageCommand _:
            case NovelChoiceCommand _:
                dialog = command;
                break;
            case NovelHideMessageCommand _:
                dialog = null;
                break;
        }
    }

    /// <summary>
    /// Builds the scene as it stands: backgrounds, CG and image first, then the characters left to
    /// right, the music and last the message or choice.
    /// </summary>
    public void SetupCommand()
    {
        var scene = new List<ICommand> { bg, fg, fgMini, cg, image };
        scene.AddRange(characters);
        scene.Add(music);
        scene.Add(dialog);
        commands = scene.Where(c => c != null).ToList();
    }

    public List<ICommand> GetCommand()
    {
        return commands;
    }
}
