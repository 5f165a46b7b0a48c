/*
 * Empty view-model base type with no members of its own.
 */
namespace App.Platform.ViewModels
{
    public class BaseViewModel
    {
    }
}
