/*
 * Keeps an in-memory list of GPIO actions, loaded once from IActionRepository when constructed.
 * Each add, update and delete is mirrored into the repository so the two stay in step. Queries
 * separate user actions from system ones (ActionSystem true) and look actions up by pin or id. An
 * update also queues a PinHasUpdated event carrying the old pin's current state from GPIOMonitor.
 * A delete first detaches the action from camera groups through CameraListService.
 */
using BWC.In.Car.Camera;
using BWC.In.Car.Database;
using BWC.In.Car.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using BWC.In.Car.Action;

namespace BWC.In.Car.GPIO
{
    // Description: This class handles all the actions that are in the database and calls the appropriate methods when one of those actions are called
    public class GPIOActions
    {
        /// <summary>
        /// Assigned only in the constructor; the methods below change it together with the
        /// repository.
        /// </summary>
        private List<GPIOActionModel> actionsList;
        private CameraListService camerasListService;
        private readonly ILogger<GPIOActions> logger;
        private readonly IActionRepository actionRepository;
        private readonly IActionMessageEventService messageEventService;
        private readonly GPIOMonitor gpioMonitor;

        public GPIOActions(CameraListService camerasListService, ILogger<GPIOActions> logger, 
            IActionRepository actionRepository, 
            IActionMessageEventService messageEventService, 
            GPIOMonitor gpioMonitor)
        {
            this.camerasListService = camerasListService;
            this.logger = logger;
            this.actionRepository = actionRepository;
            this.messageEventService = messageEventService;
            this.gpioMonitor = gpioMonitor;

            actionsList = this.actionRepository.GetAllActions();
        }

        // Retrieve all actions
        public IList<GPIOActionModel> ActionList => actionsList;

        // Returns a list of all non system actions 
        public List<GPIOActionModel> GetNonSystemActionsList()
        {
            return actionsList.FindAll(x => x.ActionSystem == false);
        }

        /// <summary>
        /// Returns the names of non-system actions, leaving out actionNameToExclude when it is
        /// non-empty. For example, excluding "Siren" from the names Siren and Lights yields just
        /// Lights.
        /// </summary>
        public List<string> GetActionNameValidationList(string actionNameToExclude = null)
        {
            if (!string.IsNullOrEmpty(actionNameToExclude))
            {
                return actionsList.Where(x => x.ActionSystem == false).Where(x => x.ActionName != actionNameToExclude).Select(x => x.ActionName).ToList();
            }
            
            return actionsList.Where(x => x.ActionSystem == false).Select(x => x.ActionName).ToList();
        }

        /// <summary>
        /// True only when an action has this id and is flagged as a system action; an unknown id
        /// yields false.
        /// </summary>
        public bool IsBundledSystemAction(string actionId)
        {
            return actionsList.Any(x => x.ActionId == actionId && x.ActionSystem == true);
        }

        // Generates a new action and id
        public GPIOActionModel GenerateNewActionItem()
        {
            GPIOActionModel newAction = new GPIOActionModel();

            newAction.ActionId = Guid.NewGuid().ToString();
            newAction.ActionSystem = false;
            // New actions start with no pin (PinMap.NoPin) and exist only here until they are
            // passed to AddAction.
            newAction.GIPOPin = PinMap.NoPin;
            newAction.ActionName = string.Empty;
            newAction.ExecuteOnDeactivate = false;

            return newAction;
        }

        // Add a new action 
        public void AddAction(GPIOActionModel item)
        {
            actionsList.Add(item);

            // Add the action to the database
            actionRepository.AddAction(item);
        }

        // Update a pre-existing parameter
        public void UpdateAction(GPIOActionModel item, PinMap oldPin = PinMap.NoPin)
        {
            // No match (index -1) makes the whole update a no-op: no event is queued, the list is
            // unchanged and the repository is not written.
            int index = actionsList.FindIndex(a => a.ActionId == item.ActionId);

            if (index != -1)
            {
                PinStateModel pinStateModel;

                // When oldPin is an input or output pin, it resolves to a PortStates slot.
                // Otherwise, as with the NoPin default, the event carries an empty PinStateModel.
                if (GPIOMonitor.TryGetPortIndex(oldPin, out var portIndex))
                    pinStateModel = new PinStateModel() { port = portIndex, state = gpioMonitor.PortStates[portIndex] };
                else
                    pinStateModel = new PinStateModel();
                
                // Queued before the list entry is replaced; the event carries both the old pin and
                // the new item.
                messageEventService.AddTriggerEvent(new MessageEventData(MessageEventType.PinHasUpdated, pinStateModel, oldPin, item));

                actionsList[index] = item;

                // Update the action in the db                
                actionRepository.UpdateAction(item);
            }
        }

        // Remove a specific action
        public void DeleteAction(GPIOActionModel item)
        {
            // A null id ends the method before any camera, list or repository change.
            if(item.ActionId == null)
            {
                logger.LogWarning("ActionModel item is null");
                return;
            }

            // Checks if action is part of a camera group and removes it
            camerasListService.RemoveCamerasFromGroup(item.ActionId);

            // Removal matches by object equality, so item should be the instance held in the list;
            // the repository call below deletes by ActionId.
            actionsList.Remove(item);

            // Remove the action in the db
            actionRepository.DeleteAction(item.ActionId);
        }

        public bool TryGetActionByPin(PinMap pinMap, out GPIOActionModel action)
        {
            // Find returns the first action on the pin, so when several actions share one pin only
            // the earliest in the list is reported.
            action = actionsList.Find(x => x.GIPOPin == pinMap);

            return action != null;
        }

        public bool TryGetActionById(string actionId, out GPIOActionModel action)
        {
            action = actionsList.Find(x => x.ActionId == actionId);

            return action != null;
        }
    }
}
