/*
 * Stores GPIO action models keyed by a string action id. Add, update and delete report success as
 * a bool.
 */
using BWC.In.Car.Models;
namespace BWC.In.Car.Database
{
    public interface IActionRepository
    {
        public List<GPIOActionModel> GetAllActions();

        public GPIOActionModel GetActionByActionId(string actionId);

        public bool AddAction(GPIOActionModel action);

        public bool UpdateAction(GPIOActionModel action);

        public bool DeleteAction(string actionId);
    }
}
