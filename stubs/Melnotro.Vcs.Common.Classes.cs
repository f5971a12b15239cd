// Stand-in for the maker's shared VCS library: the list of file names handed to a VCS project.
using System.Collections.Generic;
using DXP;

namespace Melnotro.Vcs.Common.Classes
{
    public class VcsFileNames : IVcsFileNames
    {
        private readonly List<string> fileNames = new List<string>();

        public void Add(string fileName)
        {
            fileNames.Add(fileName);
        }

        public int GetCount()
        {
            return fileNames.Count;
        }

        public string GetItems(int index)
        {
            return fileNames[index];
        }

        public int IndexOf(string fileName)
        {
            return fileNames.IndexOf(fileName);
        }

        public void AddStrings(IVcsFileNames other)
        {
            for (int i = 0; i < other.GetCount(); i++)
            {
                Add(other.GetItems(i));
            }
        }
    }
}
