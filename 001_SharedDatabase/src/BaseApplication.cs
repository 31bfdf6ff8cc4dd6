using System.Windows;

namespace Shared
{
    /// <summary>
    /// The WPF application of a program that uses the database; Validate shuts it down.
    /// </summary>
    public class BaseApplication : Application
    {
    }
}
