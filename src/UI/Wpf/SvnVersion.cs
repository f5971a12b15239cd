/*
 * Numbers the three selectable SVN versions, newest first, from zero.
 */
namespace Melnotro.Vcs.SVN.Unicode.UI.Wpf
{
    public enum SvnVersion
    {
        Version19 = 0,
        Version18 = 1,
        Version17 = 2
    }
}
