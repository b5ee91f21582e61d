/*
 * Pushes this session's link changes and address deletions to the host, and looks up actions by
 * group address. AddAssociationsETS walks NewAssociations and finds each action's sub group
 * through the address control. It then asks the host, through a PlugInEvents object, to link the
 * first device object whose type equals the action's object size. AddedAssociations records the
 * sub groups handled so far and is emptied at the end. RemoveAssociationsFromETS and
 * RemoveAddressesFromETS work the other way, from the removal tables kept by the function view
 * grid and the address control, and empty those tables after their loops. The two lookups scan
 * actions for a matching group address and return null when none matches.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Messaging;

using MELMENEX.pp.BLogic;
using MELMENEX.pp.Utilities;
using Utilities = MELMENEX.pp.Utilities.Utilities;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.Controls;
using MELMENEX.rcp.PlugInCommunication;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;

namespace MELMENEX.rcp
{
    /// <summary>
    /// Main Form
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region Associations
        /// <summary>
        /// Adds the associations to the BCU.
        /// </summary>
        private void AddAssociationsETS()
        {
            // Any exception is logged and rethrown, so the AddedAssociations.Clear at the end is
            // skipped when a host call fails.
            try
            {
                if (NewAssociations.Values != null)
                {
                    Utilities.WriteLine("Info MainForm_AddAssociationsETS() NewAssociations.Values=" + NewAssociations.Values.Count.ToString());
                }
                // One event sender, built from the host dispatch object and plug-in version in
                // PlugInData, serves the whole loop.
                PlugInEvents plugInEvents = new PlugInEvents(PlugInData.HostDispatch, PlugInData.PlugInVersion);

                PlugInCommunication.ETS.SubGroup subGroup = null;
                // The send flag is passed to the host as a number: 1 when the association sends, 0
                // otherwise.
                short value = 0;
                bool alreadyAddedAssociation = false;
                bool groupResponder = false;

                foreach (MELMENEX.pp.BLogic.IAssociation association in NewAssociations.Values)
                {
                    alreadyAddedAssociation = false;
                    // An association whose action has no sub group in the address tree is skipped
                    // entirely.
                    subGroup = GetSubGroupForAction(association.Action);
                    if (subGroup != null)
                    {
                        foreach (PlugInCommunication.ETS.DeviceCommObject deviceCommObject in PlugInData.DeviceObjects)
                        {
                            // Only the first device object whose sObjectType equals the action's
                            // ObjectSize is used, because every path inside this branch breaks out
                            // of the device loop.
                            if ((short)association.Action.ObjectSize == deviceCommObject.sObjectType)
                            {
                                if (association.Send == true)
                                {
                                    value = 1;
                                }
                                else
                                {
                                    value = 0;
                                }
                                // The check passes when the host already links this sub group, or
                                // at once when this session has already linked it.
                                foreach (PlugInCommunication.ETS.Association plugInAssociation in PlugInData.Associations)
                                {
                                    if (plugInAssociation.lSubGroupId.Equals(subGroup.id) || AddedAssociations.ContainsKey(subGroup.id))
                                    {
                                        alreadyAddedAssociation = true;
                                        break;
                                    }
                                }
                                // A sub group gets at most one new link. For example, two new
                                // associations on the same action reach CreateAssociation once;
                                // the second finds the sub group id in AddedAssociations and stops
                                // here.
                                if (alreadyAddedAssociation || AddedAssociations.ContainsKey(subGroup.id))
                                {
                                    break;
                                }
                                else
                                {
                                    // The last argument is this association's group speaker flag
                                    // as 1 or 0.
                                    plugInEvents.CreateAssociation(deviceCommObject.lDeviceCommObjectId, subGroup.id, value, (short)(association.GroupSpeaker ? 1 : 0));
                                    groupResponder = false;
                                    // The acknowledge flag depends on all links of the action, not
                                    // only this one: if any of them is a group speaker, the flag
                                    // is set below.
                                    foreach (MELMENEX.pp.BLogic.IAssociation associationAction in association.Action.Associations)
                                    {
                                        if (associationAction.GroupSpeaker)
                                        {
                                            groupResponder = true;
                                            break;
                                        }
                                    }
                                    // The sub group is recorded before the acknowledge step, so
                                    // later associations on the same sub group are skipped even
                                    // when no flag is set.
                                    this.AddedAssociations.Add(subGroup.id, subGroup);
                                    // Without a group speaker, no SetAcknowledgeFlag call is made
                                    // for the new link.
                                    if (!groupResponder) break;
                                    plugInEvents.SetAcknowledgeFlag(deviceCommObject.lDeviceCommObjectId, subGroup.id, 1);
                                    break;      // break foreach, comunication object is finished
                                }
                            }
                        }
                    }
                }
                // Clearing the table makes the next transfer start empty.
                AddedAssociations.Clear();
            }
            catch (Exception e)
            {
                Utilities.WriteLine("Warning MainForm_AddAssociationsETS()" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Removes the associations from ETS.
        /// </summary>
        public void RemoveAssociationsFromETS()
        {
            try
            {
                if (functionView.GridFunctionView.RemovedAssociations.Values != null)
                {
                    Utilities.WriteLine("Info MainForm_RemoveAssociationsFromETS() RemovedAssociations.Values=" + functionView.GridFunctionView.RemovedAssociations.Values.Count.ToString());
                }
                // The grid owns this table, and it is cleared after the loop.
                Hashtable removedAssociations = functionView.GridFunctionView.RemovedAssociations;

                PlugInCommunication.ETS.SubGroup subGroup;

                PlugInEvents plugInEvents = new PlugInEvents(PlugInData.HostDispatch, PlugInData.PlugInVersion);

                foreach (MELMENEX.pp.BLogic.IAssociation association in removedAssociations.Values)
                {
                    foreach (PlugInCommunication.ETS.DeviceCommObject deviceCommObject in PlugInData.DeviceObjects)
                    {
                        // The sub group is looked up again for each device object; when it is
                        // null, that pair does nothing.
                        subGroup = this.GetSubGroupForAction(association.Action);
                        if (subGroup != null)
                        {
                            try
                            {
                                // For shutter and slave object types, each device object whose
                                // type matches the action's object size is unlinked from the sub
                                // group.
                                if (association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.ShutterRelays ||
                                    association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SlaveUpDown ||
                                    association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SlaveVariable ||
                                    association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SlaveStep ||
                                    association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SlaveAbsolut ||
                                    association.CommunicationObject.Type == MELMENEX.pp.PDBEnums.ObjectType.SlaveValue)
                                {
                                    foreach (DeviceCommObject deviceAssociationObject in PlugInData.DeviceObjects)
                                    {
                                        // Host links are deleted only once the action has no links
                                        // left in the project.
                                        if (deviceAssociationObject.sObjectType == (short)association.Action.ObjectSize &&
                                            association.Action.Associations.Count == 0 &&
                                            subGroup.id != null)
                                        {
                                            plugInEvents.DeleteAssociation(deviceAssociationObject.lDeviceCommObjectId, subGroup.id);
                                        }
                                    }
                                }
                            }
                            catch (NullReferenceException)
                            {
                                // When a null is reached in the type test, the size test below
                                // runs for the outer device object with the sub group's
                                // objectSize, and continue then moves to the next device object.
                                Utilities.WriteLine("Warning MainForm_RemoveAssociationsFromETS() NullReferenceException");
                                if (deviceCommObject.sObjectType == subGroup.objectSize &&
                                    association.Action.Associations.Count == 0 &&
                                    subGroup.id != null)
                                {
                                    plugInEvents.DeleteAssociation(deviceCommObject.lDeviceCommObjectId, subGroup.id);
                                }
                                continue;
                            }
                            catch (ArgumentException e)
                            {
                                Utilities.WriteLine("Warning MainForm_RemoveAssociationsFromETS() ArgumentException=" + e.Message);
                                if (deviceCommObject.sObjectType == subGroup.objectSize &&
                                    association.Action.Associations.Count == 0 &&
                                    subGroup.id != null)
                                {
                                    plugInEvents.DeleteAssociation(deviceCommObject.lDeviceCommObjectId, subGroup.id);
                                }
                                continue;
                            }
                            // This general test compares the outer device object's type with the
                            // sub group's objectSize, whatever the communication object type.
                            if (deviceCommObject.sObjectType == subGroup.objectSize &&
                                association.Action.Associations.Count == 0 &&
                                subGroup.id != null)
                            {
                                plugInEvents.DeleteAssociation(deviceCommObject.lDeviceCommObjectId, subGroup.id);
                            }
                        }
                    }
                }
                // The removals are cleared only when the loop completes without an exception
                // escaping.
                functionView.GridFunctionView.RemovedAssociations.Clear();
            }
            catch (Exception e)
            {
                Utilities.WriteLine("Warning MainForm_RemoveAssociationsFromETS()" + e.Message);
                throw e;
            }
        }

        #endregion

        #region Addresses
        /// <summary>
        /// Deletes from the host every group the address control recorded as removed, matching by
        /// guid against PlugInData.MainGroups and the groups nested under them, then clears the
        /// table.
        /// </summary>
        public void RemoveAddressesFromETS()
        {
            if (this.addressCtrl.RemovedAddressGroups.Values != null)
            {
                Utilities.WriteLine("Info MainForm_RemoveAddressesFromETS() RemovedAddressGroups.Values=" + this.addressCtrl.RemovedAddressGroups.Values.Count.ToString());
            }
            PlugInEvents plugInEvents = new PlugInEvents(PlugInData.HostDispatch, PlugInData.PlugInVersion);

            foreach (object obj in this.addressCtrl.RemovedAddressGroups.Values)
            {
                // The table mixes group levels, and the runtime type decides which delete call is
                // made and which parent ids it needs.
                if (obj is MainGroup)
                {
                    foreach (MainGroup mainGroup in PlugInData.MainGroups)
                    {
                        if (mainGroup.guid == ((MainGroup)obj).guid)
                        {
                            plugInEvents.DeleteMainGroup(mainGroup.id);
                            // A main group matches once, so the search ends here.
                            break;
                        }
                    }
                }
                else if (obj is MiddleGroup)
                {
                    foreach (MainGroup mainGroup in PlugInData.MainGroups)
                    {
                        foreach (MiddleGroup middleGroup in mainGroup.middleGroups)
                        {
                            if (middleGroup.guid == ((MiddleGroup)obj).guid)
                            {
                                // Deleting a middle group needs the id of the main group that
                                // holds it.
                                plugInEvents.DeleteMiddleGroup(mainGroup.id, middleGroup.id);
                                // This break leaves only the middle-group loop; the remaining main
                                // groups are still searched.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Anything that is neither a MainGroup nor a MiddleGroup is cast to SubGroup.
                    foreach (MainGroup mainGroup in PlugInData.MainGroups)
                    {
                        foreach (MiddleGroup middleGroup in mainGroup.middleGroups)
                        {
                            foreach (SubGroup subGroup in middleGroup.subGroups)
                            {
                                if (subGroup.guid == ((SubGroup)obj).guid)
                                {
                                    // Deleting a sub group needs the ids of both parent groups.
                                    plugInEvents.DeleteSubGroup(mainGroup.id, middleGroup.id, subGroup.id);
                                    // This break leaves only the sub-group loop; the outer loops
                                    // go on.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            this.addressCtrl.RemovedAddressGroups.Clear();
        }
        #endregion

        /// <summary>
        /// Gets the action from project.
        /// </summary>
        /// <param name="GroupAddress">The group address.</param>
        /// <returns>IAction.</returns>
        public IAction GetActionFromPP40(int GroupAddress)
        {
            // Every room of the device's domain is searched. The first action with that group
            // address is returned, or null when there is none.
            foreach (MELMENEX.pp.BLogic.IRoom room in Device.Room.Domain.Rooms)
            {
                foreach (IAction action in room.Actions)
                {
                    if (action.GroupAddress == GroupAddress)
                    {
                        return action;
                    }
                }
            }
            return null;
        }

        #region Private methods
        private IAction GetActionForSubSroup(int groupAddress)
        {
            // Only the first room of the first domain of the project is searched. Internal actions
            // are passed over, so one sharing the address is never returned.
            IActions actions = InnerProject.Project.Domains.Item(0).Rooms.Item(0).Actions;
            foreach (IAction tempAction in actions)
            {
                if (!addressCtrl.IsInternal(tempAction))
                {
                    if (tempAction.GroupAddress == groupAddress)
                    {
                        return tempAction;
                    }
                }
            }
            return null;
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only on an explicit Dispose call.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
