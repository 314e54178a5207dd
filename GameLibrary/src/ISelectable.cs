/*
 * Contract for items with a selected flag and a selectability flag.
 */
namespace GameLibrary
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
        bool CanSelect { get; set; }
    }
}
