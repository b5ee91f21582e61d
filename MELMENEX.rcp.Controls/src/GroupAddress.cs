/*
 * Stores a group address as one packed int: main group from bit 11 up, middle group in bits 8 to
 * 10 and sub group in the low 8 bits at level 3, or main group and an 11-bit sub group at level 2.
 * Text is parsed into this number, formatted back from it, and single parts are read or replaced
 * by masking. The static extended-mode flag and medium are shared by every instance and change
 * parse limits, masks and the connect check. The static CanConnect and SameType overloads decide
 * whether a communication object may join an internal address or an external action: the first
 * action of the same kind with the same address decides, and otherwise type, size and association
 * rules apply. Name, function name and type data come from a SubGroup, which must be set before
 * the members that read it are used.
 */
using System;
using System.Collections;
using System.Diagnostics;
using MELMENEX.pp.BLogic;
using MELMENEX.pp.PDBEnums;
using MELMENEX.rcp.PlugInCommunication.ETS;
using MELMENEX.rcp.RCPData;
using Action = MELMENEX.pp.BLogic.Action;
using PDBEnums = MELMENEX.pp.PDBEnums;

namespace MELMENEX.rcp.Controls
{
    /// <summary>
    /// Summary description for GroupAddress.
    /// </summary>
    public class GroupAddress
    {
        /// <summary>
        /// Static, so the main-group range and medium apply to every address at once.
        /// </summary>
        private static bool _ets4MainExtend = false;
        /// <summary>
        /// Holds the enum's default value until set; only the external CanConnect overload reads
        /// it, and only in extended mode.
        /// </summary>
        private static MediumType _mediumType;

        /// <summary>
        /// Stays null until SetName is called.
        /// </summary>
        private string name;
        /// <summary>
        /// Assigning Unknown through ExternalActionType switches back to deriving the type from the
        /// subgroup.
        /// </summary>
        private PDBEnums.ObjectType externalActionType = PDBEnums.ObjectType.Unknown;
        private string functionName;
        /// <summary>
        /// Public and null until SetSubGroup or a direct assignment; HasAssociations, ObjectType,
        /// Central and ExternalActionType throw NullReferenceException while it is null.
        /// </summary>
        public SubGroup subGroup;
        /// <summary>
        /// Packed address; main, middle and sub group are all read from and written into this
        /// value.
        /// </summary>
        private int number;
        /// <summary>
        /// Public constructors keep this at 2 or 3; ToString throws for any other level.
        /// </summary>
        private int level;
        /// <summary>
        /// Only stored and returned here; nothing in this class interprets it.
        /// </summary>
        private object externalGroupAddressID;

        /// <summary>
        /// 15 fits 4 bits of main group; extended mode allows 5 bits, 31.
        /// </summary>
        public static int MaxMainAddress
        {
            get
            {
                return ETS4MainExtend ? 31 : 15;
            }
        }

        public static bool ETS4MainExtend
        {
            get
            {
                return _ets4MainExtend;
            }
            set
            {
                // Changing this at runtime alters how every existing address parses, prints and
                // masks its main group.
                _ets4MainExtend = value;
            }
        }

        /// <summary>
        /// Returns a string representation of the [level|address] name
        /// </summary>
        public static string FormatAddress(string name, int groupAddress, int groupAddressLevel)
        {
            // The temporary instance validates the level, so an invalid level throws here; number
            // 2563 at level 3 with name "Lamp" gives "[1/2/3] Lamp".
            GroupAddress address = new GroupAddress(groupAddress, groupAddressLevel);
            return string.Format("[{0}] {1}", address.ToString(), name);
        }
        public static string FormatInternalAddress(string name, uint address)
        {
            // The internal address is printed as a plain decimal, without splitting it into
            // groups.
            return string.Format("[{0}] {1}", address, name);
        }
        public static string FormatETSAddress(string name, int address)
        {
            // Same format as the internal variant, taking a signed ETS address number.
            return string.Format("[{0}] {1}", address, name);
        }
        

        public static MediumType MediumType
        {
            get
            {
                return _mediumType;
            }
            set
            {
                _mediumType = value;
            }
        }

        public bool HasAssociations
        {
            get
            {
                // Reads through the subgroup, so SetSubGroup must have been called first.
                return this.subGroup.HasAssociations;
            }
        }

        /// <summary>
        /// Internal-address check: a used address needs a compatible object; an internal action
        /// already on this address decides alone; otherwise plain type compatibility decides.
        /// </summary>
        public static bool CanConnect(IActions actions, InternalAddress internalAddress, ICommunicationObject communicationObject)
        { 
            // An address that already has associations accepts only an object that passes
            // SameType.
            if (internalAddress.HasAssociations && !SameType(internalAddress, communicationObject))
            {
                return false;
            }
            // The cast to Action throws InvalidCastException if the list holds another IAction
            // implementation.
            foreach (IAction action in actions)
            {
                if (((Action)action).InternalAddress)
                {
                    // Only the first internal action with this address is considered; the loop
                    // returns at once.
                    if (internalAddress.Address == action.GroupAddress)
                    {
                        Trace.WriteLine("CanConnect, Prüfung der internen Verbindungen:");
                        Trace.WriteLine("Anzahl der internen Assoziationen: " + action.Associations.Count);
                        Trace.WriteLine("Typ identisch: " + SameType(internalAddress, communicationObject));
                        // SameType is evaluated again for the trace output, so its checks run
                        // several times on this path.
                        if (!SameType(internalAddress, communicationObject))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }

            // Every path returns false or the SameType result, so the outcome equals SameType for
            // the same inputs; the loop only adds trace output when an internal action uses this
            // address.
            return SameType(internalAddress, communicationObject);
        }

        /// <summary>
        /// False when the object already has an association with this internal address, the device
        /// has no free associations, or a single-association object is already used. Type 0 on the
        /// address accepts any object except the listed special types; otherwise special types need
        /// an unused object at least as large, and others need an equal size.
        /// </summary>
        public static bool SameType(InternalAddress internalAddress, ICommunicationObject communicationObject)
        { 
            // The loop does not stop at the first match; any internal association on the same
            // address sets the flag.
            bool associationFound = false;
            foreach (IAssociation association in communicationObject.Associations)
            {
                // An external action that happens to share the number does not count here, because
                // only internal actions are matched.
                if (((Action)association.Action).InternalAddress && association.Action.GroupAddress == internalAddress.Address)
                {
                    associationFound = true;
                }

            }
            if (associationFound)
            {
                return false;
            }

            // The cast assumes the channel's device is a Device; a device with no free
            // associations refuses every address.
            if (!((Device)communicationObject.Channel.Device).HasFreeAssociations)
            {
                return false;
            }
            // An object marked for single associations is refused as soon as it has any
            // association, internal or external.
            if (communicationObject.SingleAssociations && communicationObject.Associations.Count > 0)
            {
                return false;
            }
            // The Unknown case with type 0 is refused here and is also covered by the wider
            // special-type check that follows.
            if (internalAddress.ObjectType == 0 && communicationObject.Type == PDBEnums.ObjectType.Unknown)
            {
                return false;
            }
            if (internalAddress.ObjectType == 0 && (communicationObject.Type == PDBEnums.ObjectType.Unknown || communicationObject.Type == PDBEnums.ObjectType.Initiator || communicationObject.Type == PDBEnums.ObjectType.Keys || communicationObject.Type == PDBEnums.ObjectType.Movement || communicationObject.Type == PDBEnums.ObjectType.Scene || communicationObject.Type == PDBEnums.ObjectType.Setpoint))
            {
                return false;
            }
            // With a typed address the special types need an unassociated object; an address size
            // of 1 and an object size of 2 passes, a size of 2 against 1 fails.
            if (internalAddress.ObjectType != 0 && (communicationObject.Type == PDBEnums.ObjectType.Unknown || communicationObject.Type == PDBEnums.ObjectType.Initiator || communicationObject.Type == PDBEnums.ObjectType.Keys || communicationObject.Type == PDBEnums.ObjectType.Movement || communicationObject.Type == PDBEnums.ObjectType.Scene || communicationObject.Type == PDBEnums.ObjectType.Setpoint))
            {
                if (communicationObject.Associations.Count == 0)
                {
                    if (internalAddress.ObjectSize <= (uint)communicationObject.Size)
                    {
                        return true;
                    }
                    return false;
                }
                return false;

            }
            // Plain types need equal sizes, so sizes 1 and 1 pass and 1 against 2 fails; type 0 on
            // the address accepts any size.
            if ((uint)communicationObject.Size == internalAddress.ObjectSize || internalAddress.ObjectType == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// External-address check; on twisted pair main groups above 15 are refused even in
        /// extended mode.
        /// </summary>
        public static bool CanConnect(IActions actions, GroupAddress groupAddress, ICommunicationObject communicationObject, IAction action)
        { 
            // The association gate checks the passed action, not the group address;
            // HasAssociations reads the subgroup, which must be set.
            if (groupAddress.HasAssociations && !SameType(action, communicationObject))
            {
                return false;
            }
            // With main group 16, number 32768, MainGroup reads 16 in extended mode, so the
            // address is refused on twisted pair.
            if (GroupAddress.ETS4MainExtend)
            {
                if (GroupAddress.MediumType == MediumType.TP)
                {
                    if (groupAddress.MainGroup > 15)
                    {
                        return false;
                    }
                }
            }


            // The first external action on the same number decides the result.
            foreach (IAction act in actions)
            {
                // Only external actions are compared, matched by this address's Number against
                // each action's group address.
                if (!((Action)act).InternalAddress)
                {
                    if (groupAddress.Number == act.GroupAddress)
                    {
                        Trace.WriteLine("CanConnect, Prüfung der internen Verbindungen:");
                        Trace.WriteLine("Anzahl der internen Assoziationen: " + act.Associations.Count);
                        Trace.WriteLine("Typ identisch: " + SameType(act, communicationObject));
                        // The result comes from the matched action, which may differ from the
                        // action passed in.
                        if (!SameType(act, communicationObject))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }

            // With no matching external action the passed action decides.
            return SameType(action, communicationObject);
        }

        /// <summary>
        /// Like the overload above but keyed on the action's own group address.
        /// </summary>
        public static bool CanConnect(IActions actions, IAction action, ICommunicationObject communicationObject)
        { 
            // An action that already has associations accepts only an object that passes SameType;
            // the trace lines record why the connection was refused.
            if (action.Associations.Count > 0 && !SameType(action, communicationObject))
            {
                Trace.WriteLine("Verbindung kann nicht erfolgen wg.:");
                Trace.WriteLine("Anzahl der externen Assoziationen: " + action.Associations.Count);
                Trace.WriteLine("Typ identisch: " + SameType(action, communicationObject));
                return false;
            }
            foreach (IAction act in actions)
            {
                if (!((Action)act).InternalAddress)
                {
                    // If the passed action is itself in the list, it may be the match, and the
                    // result is then its own SameType.
                    if (action.GroupAddress == act.GroupAddress)
                    {
                        Trace.WriteLine("CanConnect, Prüfung der internen Verbindungen:");
                        Trace.WriteLine("Anzahl der internen Assziationen: " + act.Associations.Count);
                        Trace.WriteLine("Typ identisch: " + SameType(act, communicationObject));
                        if (!SameType(act, communicationObject))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            return SameType(action, communicationObject);
        }

        /// <summary>
        /// False when the object already carries an association with this external address;
        /// otherwise the action's own drop rule decides.
        /// </summary>
        public static bool SameType(IAction action, ICommunicationObject communicationObject)
        { 
            // Mirrors the internal check, matching only associations whose action is external and
            // has the same group address.
            bool associationFound = false;
            foreach (IAssociation association in communicationObject.Associations)
            {
                if (!((Action)association.Action).InternalAddress && association.Action.GroupAddress == action.GroupAddress)
                {
                    associationFound = true;
                }

            }
            if (associationFound)
            {
                return false;
            }
            // Free associations, single-association and size rules are not checked here; they are
            // left to the action's CanDrop for a connect.
            return action.CanDrop(communicationObject, DropAction.Connect);
        }

        /// <summary>
        /// Ermittle den ObjektTyp für die externe Aktion abhängig von der Gruppenadresse. (Kodierung von ETS 3.0c)
        /// </summary>
        private PDBEnums.ObjectType GetExternalActionType(ObjectSize size)
        {
            // Maps each object size to one fixed action type; Unknown maps to Unknown, so the
            // derived type can itself be Unknown.
            switch (size)
            {
                case ObjectSize.Unknown:
                    return PDBEnums.ObjectType.Unknown;
                case ObjectSize.OneBit:
                    return PDBEnums.ObjectType.Switch;
                case ObjectSize.TwoBit:
                    return PDBEnums.ObjectType.Priority;
                case ObjectSize.FourBit:
                    return PDBEnums.ObjectType.Dimming;
                case ObjectSize.OneByte:
                    return PDBEnums.ObjectType.Value;
                case ObjectSize.TwoByte:
                    return PDBEnums.ObjectType.Float;
                case ObjectSize.ThreeByte:
                    return PDBEnums.ObjectType.Time;
                case ObjectSize.FourByte:
                    return PDBEnums.ObjectType.Scene;
                case ObjectSize.FourteenByte:
                    return PDBEnums.ObjectType.Text;
                default:
                    break;
            }
            // Reached for any size value not listed above, including a subgroup type that matches
            // no ObjectSize member.
            throw new InvalidOperationException("Nicht unterstützte Objektgröße.");
        }
        public PDBEnums.ObjectType ExternalActionType
        {
            get
            {
                // Unknown means unset, so the type is derived from the subgroup's size each time.
                if (this.externalActionType == PDBEnums.ObjectType.Unknown)
                {
                    // The subgroup's int type is cast directly to ObjectSize, so it must hold a
                    // valid ObjectSize value or the lookup throws.
                    return this.GetExternalActionType((ObjectSize)(this.subGroup.type));
                }
                else
                {
                    return this.externalActionType;
                }
            }
            set
            {
                // No validation; Unknown is accepted and restores the derived behaviour.
                this.externalActionType = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string FunctionName
        {
            get
            {
                return functionName;
            }
        }

        /// <summary>
        /// Must be called before HasAssociations, ObjectType, Central or ExternalActionType are
        /// read.
        /// </summary>
        public void SetSubGroup(SubGroup subGroup)
        {
            this.subGroup = subGroup;
        }

        public int ObjectType
        {
            get
            {
                // The same raw value that ExternalActionType casts to ObjectSize.
                return subGroup.type;
            }
        }

        public bool Central
        {
            get
            {
                return subGroup.central;
            }
        }

        /// <summary>
        /// Only the first part is used; an empty list throws.
        /// </summary>
        public void SetName(ArrayList partNames)
        {
            // string.Format renders a null first element as an empty name, unlike SetFunctionName.
            this.name = string.Format("{0}", partNames[0]);
        }

        public void SetFunctionName(ArrayList partNames)
        {
            // A null first element throws NullReferenceException, and an empty list throws from
            // the indexer.
            this.functionName = partNames[0].ToString();
        }

        public int Number
        {
            get
            {
                return number;
            }
            set
            {
                // Stored without checks; the group getters still mask their parts out of whatever
                // is stored.
                number = value;
            }
        }

        public int Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// Level stays 0 here, so parsing text throws out-of-range and ToString throws
        /// NotSupportedException.
        /// </summary>
        private GroupAddress()
        {

        }

        public GroupAddress(int level)
        {
            // The level is checked before storing, so an invalid level never reaches the field;
            // the number stays 0.
            this.ValidateLevel(level);
            this.level = level;
        }

        public string AddressString
        {
            set
            {
                // Parses with the current Level; if parsing throws, the stored number is left
                // unchanged.
                this.number = ConvertToInt(value);
            }
        }

        public void Validate(string groupAddress)
        {
            // Runs the full parse only for its exceptions; the result is discarded and the number
            // is untouched.
            this.ConvertToInt(groupAddress);
        }

        /// <summary>
        /// Parses "main/sub" (level 2) or "main/middle/sub" (level 3); fewer parts drop the leading
        /// groups. Level 3 "1/2/3" gives (1&lt;&lt;11)+(2&lt;&lt;8)+3 = 2563; level 2 "1/5" gives
        /// 2053. Non-numeric or negative parts throw from Convert.ToUInt16.
        /// </summary>
        private int ConvertToInt(string groupAddress)
        {
            int nb = 0;
            char[] splitChar = new char[] { '/' };
            // An empty string or "1//2" yields an empty part, and Convert.ToUInt16 throws
            // FormatException on it.
            string[] parts = groupAddress.Split(splitChar);
            // More parts than levels is refused before any parsing.
            if (parts.Length > this.Level)
            {
                throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die eingegebene Addresse ist ungültig."));
            }
            switch (this.Level)
            {
                case 2:
                    {
                        int main = 0;
                        int sub = 0;
                        // A single part at level 2 is the whole 11-bit sub group with main group
                        // 0, so "5" gives 5.
                        if (parts.Length == 1)
                        {
                            sub = Convert.ToUInt16(parts[0]);
                            if (sub > 2047)
                            {
                                throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Unteradresse muss im Bereich von 1 bis 2047 liegen."));
                            }
                            nb = sub;
                        }
                        else
                        {
                            main = Convert.ToUInt16(parts[0]);
                            // The limit follows extended mode; "20/1" passes only when it is on
                            // and gives (20<<11)|1 = 40961.
                            if (main > MaxMainAddress)
                            {
                                throw new ArgumentOutOfRangeException(ETS4MainExtend ? ResourceFactory.RManager.GetString("groupAddress_#Die Domänadresse muss im Bereich von 0 bis 31 liegen.") : ResourceFactory.RManager.GetString("groupAddress_#Die Domänadresse muss im Bereich von 0 bis 15 liegen."));
                            }
                            else
                            {
                                // The main group is shifted into place before the sub part is
                                // read.
                                main <<= 11;

                                sub = Convert.ToUInt16(parts[1]);
                                // Sub is range-checked before the main bits are combined; values
                                // above 2047 would spill into the main group.
                                if (sub < 0 || sub > 2047)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Unteradresse muss im Bereich von 1 bis 2047 liegen."));
                                }
                                // OR works like addition here because the sub value stays below
                                // bit 11; "3/100" gives 6144|100 = 6244.
                                nb = main | Convert.ToUInt16(parts[1]);
                            }
                        }
                        break;
                    }
                case 3:
                    {
                        int main = 0;
                        int middle = 0;
                        int sub = 0;
                        switch (parts.Length)
                        {
                            case 3:
                                // The full three-part form sets all three fields; each range check
                                // throws before anything is combined.
                                main = Convert.ToUInt16(parts[0]);
                                // Linie 0 ist gültig
                                if (main < 0 || main > MaxMainAddress)
                                {
                                    throw new ArgumentOutOfRangeException(ETS4MainExtend ? ResourceFactory.RManager.GetString("groupAddress_#Die Hauptgruppe muss im Bereich von 0 bis 31 liegen.") : ResourceFactory.RManager.GetString("groupAddress_#Die Hauptgruppe muss im Bereich von 0 bis 15 liegen."));

                                }
                                middle = Convert.ToUInt16(parts[1]);
                                if (middle < 0 || middle > 7)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Mittelgruppe muss im Bereich von 0 bis 7 liegen."));
                                }
                                sub = Convert.ToUInt16(parts[2]);
                                // Gruppe 0 ist gültig
                                if (sub < 0 || sub > 255)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Untergruppe muss im Bereich von 0 bis 255 liegen."));
                                }
                                // Extended "31/7/255" gives 63488 + 1792 + 255 = 65535, which
                                // still fits in 16 bits.
                                nb = (main << 11) + (middle << 8) + sub;
                                break;

                            case 2:
                                // Two parts at level 3 are read as middle and sub with main 0, so
                                // "2/3" gives 512 + 3 = 515.
                                middle = Convert.ToUInt16(parts[0]);
                                if (middle < 0 || middle > 7)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Mittelgruppe muss im Bereich von 0 bis 7 liegen."));
                                }
                                // Gruppe 0 ist gültig
                                sub = Convert.ToUInt16(parts[1]);
                                if (sub < 0 || sub > 255)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Untergruppe muss im Bereich von 0 bis 255 liegen."));
                                }
                                nb = (middle << 8) + (sub);
                                break;
                            case 1:
                                // One part at level 3 is the sub group alone, so "7" gives 7.
                                sub = Convert.ToUInt16(parts[0]);
                                // Gruppe 0 ist gültig
                                if (sub < 0 || sub > 255)
                                {
                                    throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Untergruppe muss im Bereich von 0 bis 255 liegen."));
                                }
                                nb = sub;
                                break;
                        }
                        break;
                    }
            }

            return nb;
        }

        /// <summary>
        /// The number is taken as given without range checks; only the level is validated.
        /// </summary>
        public GroupAddress(int groupAddress, int level)
        {
            this.ValidateLevel(level);
            // Even a negative value is accepted, and it prints through the masks in ToString.
            this.number = groupAddress;
            this.level = level;
        }

        private void ValidateLevel(int level)
        {
            // Only two-level and three-level layouts are supported.
            if (level < 2 || level > 3)
            {
                throw new ArgumentOutOfRangeException(ResourceFactory.RManager.GetString("groupAddress_#Die Stufigkeit der Adresse muss entweder zwei oder drei sein"));
            }
        }

        public GroupAddress(string groupAddress, int level)
        {
            this.ValidateLevel(level);
            this.level = level;
            // The level is stored before parsing because ConvertToInt reads Level to choose the
            // layout.
            this.number = ConvertToInt(groupAddress);
        }

        /// <summary>
        /// Bits above MaxMainAddress are masked away, so the text can lose high main bits if
        /// extended mode is switched off later.
        /// </summary>
        public override string ToString()
        {
            int main = 0;
            int middle = 0;
            int sub = 0;
            switch (this.Level)
            {
                case 2:
                    // Level 2 example: 6244 gives sub 100 and main 3, printed "3/100".
                    sub = this.Number & 2047;
                    main = (this.Number >> 11) & MaxMainAddress;
                    return string.Format("{0}/{1}", main, sub);
                case 3:
                    // Level 3 example: 65535 prints "31/7/255" in extended mode and "15/7/255"
                    // without it.
                    sub = this.Number & 255;
                    middle = (this.Number >> 8) & 7;
                    main = (this.Number >> 11) & MaxMainAddress;
                    return string.Format("{0}/{1}/{2}", main, middle, sub);
                default:
                    throw new NotSupportedException("Ungültiger Address-Level. Die Einteilung für die Adresse muss zwei oder dreistufig sein.");
            }
        }

        /// <summary>
        /// Main group is bits 11 and up, masked to the current maximum.
        /// </summary>
        public int MainGroup
        {
            get
            {
                // 2563 gives (2563>>11) & 15 = 1.
                int main = ((this.Number >> 11) & MaxMainAddress);
                return main;
            }
            set
            {
                // The new value is not range-checked; for 2563 ("1/2/3") setting 4 keeps 2563 &
                // 0x7FF = 515 and adds 8192, giving 8707, "4/2/3".
                if (this.Number == 0)
                {
                    this.number = (value << 11);
                }
                else
                {
                    // 0x7FF keeps the lower 11 bits (middle and sub) and replaces the main bits.
                    this.number = (this.Number & 0x7FF) + (value << 11);
                }
            }
        }

        public int MiddleGroup
        {
            get
            {
                // 2563 gives (2563>>8) & 7 = 2.
                int middle = ((this.Number >> 8) & 0x7);
                return middle;
            }
            set
            {
                // For 2563 setting 5 keeps 2563 & 0x78FF = 2051 and adds 1280, giving 3331,
                // "1/5/3".
                if (this.Number == 0)
                {
                    this.number = (value << 8);
                }
                else
                {
                    // The mask clears bits 8 to 10 and keeps main and sub; the wider mask keeps
                    // the fifth main bit in extended mode.
                    this.number = (this.Number & (ETS4MainExtend ? 0xF8FF : 0x78FF)) + (value << 8);
                }
            }
        }

        public object ExternalGroupAddressID
        {
            get
            {
                return this.externalGroupAddressID;
            }
            set
            {
                this.externalGroupAddressID = value;
            }
        }



        /// <summary>
        /// Sub group is 8 bits at level 3 and 11 bits at level 2.
        /// </summary>
        public int SubGroup
        {
            get
            {
                // 2563 gives 3 at level 3 and 515 at level 2.
                if (this.Level == 3)
                {
                    return this.Number & 0xFF;
                }
                else
                {
                    return this.Number & 0x7FF;
                }
            }
            set
            {
                if (this.Number == 0)
                {
                    // With a zero number the value is stored unmasked, so a value that is too
                    // large also sets higher group bits.
                    this.number = value;
                }
                else
                {
                    if (this.Level == 3)
                    {
                        // 0xFF00 keeps main and middle; 0xF800 keeps only main, since level 2 has
                        // no middle group.
                        this.number = (this.Number & 0xFF00) + (value);
                    }
                    else
                    {
                        // Level 2 example: 6244 ("3/100") set to 7 keeps 6144 and gives 6251,
                        // "3/7".
                        this.number = (this.Number & 0xF800) + (value);
                    }
                }
            }
        }
    }
}
