/*
 * Small enums for document kinds, three-way dialog answers and task move directions.
 */
namespace Automator.Classes
{
public enum DocumentTypes{Solution, Workflow}
public enum WindowShowResult{ Yes, No, Cancel }
public enum MoveTaskDirection{Up, Down}
}
