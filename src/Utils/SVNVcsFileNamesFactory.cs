/*
 * Builds VcsFileNames lists from one name, from a sequence of names, or empty, and turns such a
 * list back into a List<string>.
 */
using DXP;
using System;
using System.Collections.Generic;
using System.Linq;
using Melnotro.Vcs.Common.Classes;
using Melnotro.Vcs.SVN.Unicode.Common;

namespace Melnotro.Vcs.SVN.Unicode.Utils
{
    public class SVNVcsFileNamesFactory : ISVNVcsFileNamesFactory
    {
        public IVcsFileNames CreateFromSingleFileName(string fileName)
        {
            var result = GetEmptyList();
            result.Add(fileName);

            return result;
        }

        public IVcsFileNames CreateFromFileNames(IEnumerable<string> fileNames)
        {
            var result = GetEmptyList();
            foreach (var fileName in fileNames)
            {
                result.Add(fileName);
            }

            return result;
        }

        public IList<string> ConvertToStringList(IVcsFileNames fileNames)
        {
            // Reads the items at indexes 0 to count-1 in turn, so the order of the list is kept.
            return Enumerable.Range(0, fileNames.GetCount()).Select(fileNames.GetItems).ToList();
        }

        public IVcsFileNames GetEmptyList()
        {
            return new VcsFileNames();
        }
    }
}
