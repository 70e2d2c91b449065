/*
 * Declares an empty Window subclass that adds no behavior of its own.
 */
using System.Windows;

namespace SyvoRo.Setup
{
    public class BaseSetupWindow : Window
    {
    }
}
