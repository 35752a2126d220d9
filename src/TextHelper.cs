/*
 * Word-wraps rich text to a fixed width for Unity UI Text or TextMeshPro. SplitRichTextV2 breaks
 * the input into tokens, each rewrapped in the font-style tags open at that point so it renders on
 * its own. GetWordData or GetWordDataTMP then measures every token on a temporary canvas object,
 * and the GetArrangeText methods walk the tokens, summing widths and inserting line breaks. The
 * Unity variant can also cut the text at a line limit and end it with an ellipsis. Two further
 * helpers wrap a message in a style tag and indent each line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TextHelper
{
  public class WordData
  {
    public string Word { get; set; }
    public string ClearWord { get; set; }
    public float Len { get; set; }
  }

  public class TagData
  {
    public string Code { get; set; }
    public int Index { get; set; }
  }

  public class SplitData
  {
    public string Text { get; set; }
    public List<TagData> Tags { get; set; }
  }

  public class RichTextData
  {
    public string Word { get; set; }
    public string ClearWord { get; set; }
  }

  public struct ArrangeTextOption
  {
    public int LimitLine;
    public bool HaveLimitLine;
    public bool AddIndent;
  }

  /// <summary>
  /// Pipes split the input and are removed from the output, so they mark break points without
  /// showing.
  /// </summary>
  private static readonly char[] SEPARATER = { '|' };
  /// <summary>
  /// Each of these characters becomes a token of its own and ends any run of other characters
  /// before it.
  /// </summary>
  private static readonly List<char> SPECIAL_CHAR = new List<char>() { ' ', '\r', '\n', 'ๆ' };
  /// <summary>
  /// Only these tag names are tracked and carried onto later tokens; other bracketed content is
  /// handled as text or, in name=value form, dropped.
  /// </summary>
  private static readonly List<string> FONT_STYLE_TAGS = new List<string> { "b", "i", "u", "s", "color", "size" };

  public static string GetArrangeText(string full_text, float fix_width, Font font, int size, FontStyle style, float scale_factor, bool no_auto_enter, bool have_limit_line = false, int limit_line = 0, bool split_char = false)
  {
    StringBuilder result_text = new StringBuilder();
    var info = GetWordData(font, size, style, full_text, scale_factor, split_char);
    var datas = info.Item1;
    float line_len = 0;
    bool is_new_line = false;
    string trim_char = " ";
    int line = 0;

    for (int i = 0; i < datas.Count; i++)
    {
      WordData data = datas[i];
      string word = data.Word;
      line_len += data.Len;

      // line_len already includes this token, so the break goes before it: with fix_width 100, 80
      // used and a 30-wide token, 110 >= 100 starts a new line whose length is 30. The first token
      // never breaks, even if it is wider than fix_width.
      if (line_len >= fix_width && !no_auto_enter && result_text.Length != 0)
      {
        is_new_line = true;
        if (result_text.Length > 0)
        {
          word = "\n" + data.Word;
        }
        line_len = data.Len;
        line++;
      }
      else if (data.ClearWord.Equals("\n"))
      {
        word = data.ClearWord;
        line_len = 0;
        line++;
      }

      // Runs on the token that brings the line count to limit_line, so with limit_line 0 it runs
      // on the first token; every path inside returns.
      if (have_limit_line && line == limit_line)
      {
        string previours = "";
        word = word.Replace("\n", "");
        for (int j = 0; j < word.Length; j++)
        {
          // Tries prefixes in steps of three: for a 7-letter word, lengths 0, 3 and 6, then 9
          // clamps to 7 and the whole word is returned without an ellipsis.
          int max = j * 3 >= word.Length ? word.Length : j * 3;
          if (max == word.Length)
          {
            return result_text.ToString() + word;
          }
          string temp = result_text.ToString() + word.Substring(0, max) + "...";
          // The whole candidate string plus a margin of 25 is measured against fix_width; the last
          // candidate that fit is returned, and if even the bare ellipsis fails it falls back to
          // shortening the earlier text.
          if (GetWordData(font, size, style, temp, scale_factor, split_char).Item2 + 25 >= fix_width)
          {
            if (string.IsNullOrEmpty(previours))
            {
              break;
            }
            else
            {
              return previours;
            }
          }
          previours = temp;
        }

        var width = GetWordData(font, size, style, result_text.ToString(), scale_factor, split_char).Item2;
        // Drops up to nine characters from the end of the earlier text until it, plus ellipsis and
        // margin, measures narrower than that text alone; otherwise ten characters are cut.
        for (int j = 0; j < 10; j++)
        {
          string temp = result_text.ToString().Substring(0, Mathf.Clamp(result_text.ToString().Length - j, 0, result_text.ToString().Length)) + "...";
          if (GetWordData(font, size, style, temp, scale_factor, split_char).Item2 + 25 < width)
          {
            return temp;
          }
        }
        return result_text.ToString().Substring(0, Mathf.Clamp(result_text.ToString().Length - 10, 0, result_text.ToString().Length)) + "...";
      }
      // After a wrap, tokens containing spaces lose all of them and reset line_len until a token
      // without a space ends the trimming, so a break at a space token emits just "\n".
      if (is_new_line)
      {
        if (word.Contains(trim_char))
        {
          word = word.Replace(trim_char, "");
          line_len = 0;
        }
        else
        {
          is_new_line = false;
        }
      }
      result_text.Append(word);
    }
    return result_text.ToString();
  }

  /// <summary>
  /// Same wrapping as GetArrangeText but measured with TextMeshPro and without truncation; past
  /// LimitLine, wrap breaks are no longer written, so the rest runs on in the last line while
  /// explicit newlines still appear.
  /// </summary>
  public static string GetArrangeTextTMP(string full_text, float fix_width, TMPro.TMP_FontAsset font, int size, TMPro.TMP_Style style, float scale_factor, bool no_auto_enter, ArrangeTextOption options, bool split_char = false)
  {
    StringBuilder resultText = new StringBuilder();
    var info = GetWordDataTMP(font, size, style, full_text, scale_factor, split_char);
    var datas = info.Item1;
    float lineLen = 0;
    bool isNewLine = false;
    string trimChar = " ";
    int line = 0;
    int limitLine = options.LimitLine;
    bool hasLimitLine = options.HaveLimitLine;
    for (int i = 0; i < datas.Count; i++)
    {
      var data = datas[i];
      string word = data.Word;
      // Read before line is incremented: with LimitLine 2, the wrap moving line from 1 to 2 still
      // writes "\n", and the next wrap writes none.
      bool exceedLimitLine = hasLimitLine && line >= limitLine;
      lineLen += data.Len;
      if (lineLen >= fix_width && !no_auto_enter && resultText.Length != 0)
      {
        isNewLine = true;
        if (resultText.Length > 0)
        {
          word = (exceedLimitLine ? "" : "\n") + data.Word;
        }
        lineLen = data.Len;
        line++;
      }
      else if (data.ClearWord.Equals("\n"))
      {
        word = data.ClearWord;
        lineLen = 0;
        line++;
      }
      if (isNewLine)
      {
        if (word.Contains(trimChar))
        {
          word = word.Replace(trimChar, "");
          lineLen = 0;
        }
        else
        {
          isNewLine = false;
        }
      }
      resultText.Append(word);
    }
    return resultText.ToString();
  }

  /// <summary>
  /// Measures each token's preferredWidth on a throwaway Text component under a Canvas at the given
  /// scale factor, returning the tokens with widths and their total, which truncation uses as the
  /// width of a whole string.
  /// </summary>
  private static (List<WordData>, float) GetWordData(Font font, int size, FontStyle style, string full_text, float scale_factor, bool split_char)
  {
    float total_len = 0;
    var characters = SplitRichTextV2(full_text, split_char);

    GameObject temp_obj = new GameObject();
    temp_obj.AddComponent<Canvas>().scaleFactor = scale_factor;
    var component = temp_obj.AddComponent<Text>();
    component.font = font;
    component.fontSize = size;
    component.fontStyle = style;

    List<WordData> results = new List<WordData>();
    foreach (var character in characters)
    {
      component.text = character.Word;
      total_len += component.preferredWidth;
      results.Add(new WordData() { Word = character.Word, ClearWord = character.ClearWord, Len = component.preferredWidth });
    }

    GameObject.Destroy(temp_obj);
    return (results, total_len);
  }

  private static (List<WordData>, float) GetWordDataTMP(TMPro.TMP_FontAsset font, int size, TMPro.TMP_Style style, string fullText, float scaleFactor, bool splitChar)
  {
    float totalLen = 0;
    var characters = SplitRichTextV2(fullText, splitChar);
    GameObject tempObj = new GameObject();
    tempObj.AddComponent<Canvas>().scaleFactor = scaleFactor;
    var component = tempObj.AddComponent<TMPro.TextMeshProUGUI>();
    component.font = font;
    component.fontSize = size;
    component.textStyle = style;
    float spaceWidth = GetSpaceWidth(component);

    List<WordData> results = new List<WordData>();
    foreach (var character in characters)
    {
      component.text = character.Word;
      // A lone space takes the width from GetSpaceWidth instead of its own preferredWidth, and
      // every token gets 3 extra units.
      float width = (character.Word.Equals(" ") ? spaceWidth : component.preferredWidth) + 3.0f;
      totalLen += width;
      results.Add(new WordData() { Word = character.Word, ClearWord = character.ClearWord, Len = width });
    }
    GameObject.Destroy(tempObj);
    return (results, totalLen);
  }

  /// <summary>
  /// The width of a space is taken as the difference between " a" and "a"; the component is left
  /// holding " a".
  /// </summary>
  private static float GetSpaceWidth(TMPro.TextMeshProUGUI textObj)
  {
    textObj.text = "a";
    var aWidth = textObj.preferredWidth;
    textObj.text = " a";
    return textObj.preferredWidth - aWidth;
  }

  /// <summary>
  /// Tokenizes the text and wraps each token in the style tags open at that point; ClearWord keeps
  /// the text without tags. For "&lt;b&gt;hi there&lt;/b&gt;" the tokens are
  /// "&lt;b&gt;hi&lt;/b&gt;", "&lt;b&gt; &lt;/b&gt;" and "&lt;b&gt;there&lt;/b&gt;".
  /// </summary>
  private static List<RichTextData> SplitRichTextV2(string input, bool split_char)
  {
    var strList = new List<RichTextData>();
    string[] separators = input.Split(SEPARATER, StringSplitOptions.RemoveEmptyEntries);
    var separatedList = new List<string>();
    StringBuilder tempText = new StringBuilder("");

    // Separate character
    foreach (string text in separators)
    {
      foreach (char c in text.ToCharArray())
      {
        if (SPECIAL_CHAR.Contains(c))
        {
          if (tempText.Length > 0)
          {
            separatedList.Add(tempText.ToString());
            tempText.Clear();
            tempText.Append("");
          }
          separatedList.Add(c.ToString());
        }
        else
        {
          tempText.Append(c);
        }
      }
      if (tempText.Length > 0)
      {
        separatedList.Add(tempText.ToString());
        tempText.Clear();
        tempText.Append("");
      }
    }

    var tags = new List<string>();
    var closeTags = new List<string>();

    foreach (string str in separatedList)
    {
      // Splitting on the brackets puts tag names and text side by side, so "there</b>" yields
      // "there" then "/b".
      string[] words = str.Split(new char[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string word in words)
      {
        string[] pairTag = word.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
        // A part with exactly one '=' between two non-empty sides counts as an attribute tag; if
        // its name is not listed it yields nothing.
        if (pairTag.Length == 2)
        {
          string tag = pairTag[0];
          if (FONT_STYLE_TAGS.Contains(tag))
          {
            tags.Add("<" + word + ">");
            closeTags.Add("</" + tag + ">");
          }
        }
        else if (FONT_STYLE_TAGS.Contains(word))
        {
          tags.Add("<" + word + ">");
          closeTags.Add("</" + word + ">");
        }
        else if (word.Contains("/") && FONT_STYLE_TAGS.Contains(word.Replace("/", "")))
        {
          // Closes the most recently opened tag with the same name, searching from the end; a
          // close tag with no open match is ignored.
          for (int i = closeTags.Count; --i >= 0;)
          {
            if (closeTags[i].Equals("<" + word + ">"))
            {
              tags.RemoveAt(i);
              closeTags.RemoveAt(i);
              break;
            }
          }
        }
        else
        {
          StringBuilder tagString = new StringBuilder();
          StringBuilder closeTagString = new StringBuilder();
          // Close tags are appended in reverse so nesting stays balanced: b then i open gives
          // "<b><i>" before the text and "</i></b>" after.
          for (int i = 0; i < tags.Count; i++)
          {
            tagString.Append(tags[i]);
            closeTagString.Append(closeTags[tags.Count - i - 1]);
          }

          // With split_char each character becomes its own token, yet each keeps the whole word as
          // ClearWord.
          if (split_char && !word.Equals("\n"))
          {
            for (int i = 0; i < word.Length; i++)
            {
              strList.Add(new RichTextData() { Word = tagString.ToString() + word[i].ToString() + closeTagString.ToString(), ClearWord = word.ToString() });
            }
          }
          else
          {
            strList.Add(new RichTextData() { Word = tagString.ToString() + word + closeTagString.ToString(), ClearWord = word.ToString() });
          }
        }
      }
    }
    return strList;
  }

  /// <summary>
  /// Maps the part of style before '=' to a tag name via Const.GetChatFontStyle and, when a part
  /// follows '=', its value via Const.GetChatFontSize; an empty message or unmapped style returns
  /// message unchanged.
  /// </summary>
  public static string AddTextStyle(string message, string style)
  {
    if (String.IsNullOrEmpty(message))
    {
      return message;
    }
    var styles = style.Split("=");
    var styleTag = Const.GetChatFontStyle(styles[0]);
    if (String.IsNullOrEmpty(styleTag))
    {
      return message;
    }
    string result;
    if (styles.Length > 1)
    {
      var sizeStyle = Const.GetChatFontSize(styles[1]);
      result = "<" + styleTag + "=" + sizeStyle + ">" + message + "</" + styleTag + ">";
    }
    else
    {
      result = "<" + styleTag + ">" + message + "</" + styleTag + ">";
    }
    return result;
  }

  /// <summary>
  /// Returns one entry per line of message, each trimmed and prefixed with four spaces; empty lines
  /// become just the indent.
  /// </summary>
  public static string[] GetMessageInLightNovelFormat(string message)
  {
    string[] splitedMessage = message.Split("\n");
    string indent = "    ";
    for (int i = 0; i < splitedMessage.Length; i += 1)
    {
      string s = splitedMessage[i];
      splitedMessage[i] = indent + s.Trim();
    }
    return splitedMessage;
  }
}
