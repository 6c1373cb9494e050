/*
 * Lists four notification kinds, numbered 0 to 3 in declaration order.
 */
using System.Windows;

namespace Fiber.ViewModel
{
    public enum NotifierType { Information, Warning, Error, Success };
}
