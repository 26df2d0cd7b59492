/*
 * Holds one source path and its destination for a move in the change list.
 */
namespace AlriRa.Updater.Models
{
    public class MoveFile
    {
        public string? File { get; set; }

        public string? MoveTo { get; set; }
    }
}
