// A plain stand-in for the host program, written from this add-in's needs: the host can't be had
// here. It reads key-ins from standard input, one a line, and at the end of input lists the active
// model's elements, a cell's children indented under it. It draws nothing: it has no views.
using System;

using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;

namespace Bentley
{
    internal static class Program
    {
        private static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                try
                {
                    Session.Instance.Keyin(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in key-in " + line.Trim() + ": " + ex.GetBaseException().Message);
                }
            }
            foreach (Element element in Session.Instance.GetActiveDgnModel().Elements)
                List(element, "");
        }

        private static void List(Element element, string indent)
        {
            Console.WriteLine(indent + element);
            CellHeaderElement cell = element as CellHeaderElement;
            if (cell != null)
                foreach (Element child in cell.Children)
                    List(child, indent + "  ");
        }
    }
}
