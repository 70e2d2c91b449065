/*
 * Declares a callback that receives the name of a help file to show.
 */
namespace WelneTro.Services
{
    public delegate void ShowHelpActionHanlder(string helpFileName);
}
