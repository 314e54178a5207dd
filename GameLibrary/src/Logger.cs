/*
 * Process-wide message log held by a single instance that the static constructor creates; the
 * logger overlay reads its Messages list directly.
 */
namespace GameLibrary
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class Logger
  {
    private List<string> m_messages;

    public static Logger Instance { get; private set; }

    static Logger()
    {
      Instance = new Logger();
    }

    private Logger()
    {
    }

    public List<string> Messages { get { return m_messages ?? (m_messages = new List<string>()); } }

    public void Log(string message = "\n")
    {
      // Each line becomes its own entry: "a\nb" adds two, and the default "\n" adds two empty
      // ones.
      foreach (string o in message.Split(new[] { '\n' }))
      {
        Messages.Add(o);
      }
    }

    public void Clear()
    {
      Messages.Clear();
    }

    public void LogEnvironment()
    {
      DateTime now = DateTime.Now;
      Log(now.ToLongDateString() + ", " + now.ToLongTimeString());
      LogUnderline();
    }

    public void LogUnderline()
    {
      if (Messages.Count == 0)
        return;

      // Adds a dash line as long as the latest entry; an empty log adds nothing.
      Line(Messages.Last().Length);
    }

    public void Line(int length)
    {
      Log(new string('-', length));
    }
  }
}
