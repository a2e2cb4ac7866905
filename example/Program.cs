using System;

/// <summary>
/// The example: plays the Unity player's part in a console. Reads typed commands until quit or the
/// end of input (see README.md).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start();
        Console.WriteLine("Commands: wait SECONDS, click NAME, tap X Y, look, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            string answer = Host.Execute(line);
            if (!string.IsNullOrEmpty(answer))
            {
                Console.WriteLine(answer);
            }
        }
    }
}
