using System.Collections.Generic;
using System.Linq;
using YamlDotNet.RepresentationModel;

/// <summary>
/// The story file played from this device: a YAML mapping of label to code, in the order written.
/// Load decodes every label, so a mistake in any of them fails there.
/// </summary>
public static class LocalStoryHelper
{
    static readonly List<(string label, List<RoomCommand.ICommand> commands)> story = new List<(string, List<RoomCommand.ICommand>)>();

    public static IReadOnlyList<string> Labels => story.Select(s => s.label).ToList();

    /// <summary>
    /// Reads the story file at path, replacing the one loaded before.
    /// </summary>
    public static void Load(string path)
    {
        var root = RoomCommand.Decoder.Parse(YamlHelper.Read(path));
        story.Clear();
        if (root == null)
        {
            return;
        }

        foreach (var entry in (YamlMappingNode)root)
        {
            story.Add((((YamlScalarNode)entry.Key).Value, RoomCommand.Decoder.NovelDecode(entry.Value, x => x)));
        }
    }

    /// <summary>
    /// The commands from the label on, running into the labels that follow it, up to and including
    /// the first choice; none for a label the story doesn't have.
    /// </summary>
    public static RoomCommand.ICommand[] GetCommandUntilAskFromLabel(string label)
    {
        var commands = new List<RoomCommand.ICommand>();
        for (int i = story.FindIndex(s => s.label == label); i >= 0 && i < story.Count; i++)
        {
            foreach (var command in story[i].commands)
            {
                commands.Add(command);
                if (command is RoomCommand.NovelChoiceCommand)
                {
                    return commands.ToArray();
                }
            }
        }

        return commands.ToArray();
    }
}
