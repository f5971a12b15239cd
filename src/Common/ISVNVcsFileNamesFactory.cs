/*
 * Declares how the SVN code builds the host's IVcsFileNames lists from strings, turns them back
 * into string lists, and gets an empty list.
 */
using System.Collections.Generic;
using DXP;

namespace Melnotro.Vcs.SVN.Unicode.Common
{
    public interface ISVNVcsFileNamesFactory
    {
        IVcsFileNames CreateFromSingleFileName(string fileName);
        IVcsFileNames CreateFromFileNames(IEnumerable<string> fileNames);
        IList<string> ConvertToStringList(IVcsFileNames fileNames);
        IVcsFileNames GetEmptyList();
    }
}
