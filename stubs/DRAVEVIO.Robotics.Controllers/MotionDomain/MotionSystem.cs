// Stand-in for the controller API's motion system: the simulated controller's mechanical units,
// one TCP robot per motion task (SYS CAB_TASKS UseMechanicalUnitGroup and MECHANICAL_UNIT_GROUP
// Robot), in task order.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    /// <summary>Kind of mechanical unit.</summary>
    public enum MechanicalUnitType
    {
        /// <summary>A robot with a tool centre point.</summary>
        TcpRobot,
        /// <summary>An external axis unit.</summary>
        Single,
    }

    /// <summary>A mechanical unit.</summary>
    public class MechanicalUnit : IDisposable
    {
        internal MechanicalUnit(string name, string task)
        {
            Name = name;
            Task = task;
        }

        /// <summary>Unit name (e.g. ROB_1).</summary>
        public string Name { get; private set; }

        /// <summary>Name of the motion task that moves the unit.</summary>
        public string Task { get; private set; }

        /// <summary>Kind of unit.</summary>
        public MechanicalUnitType Type
        {
            get { return MechanicalUnitType.TcpRobot; }
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A collection of mechanical units.</summary>
    public class MechanicalUnitCollection : Collection<MechanicalUnit>
    {
    }

    /// <summary>The motion system of the controller.</summary>
    public class MotionSystem : IDisposable
    {
        private readonly SimState _state;

        internal MotionSystem(SimState state)
        {
            _state = state;
        }

        /// <summary>The mechanical units in task order.</summary>
        public MechanicalUnitCollection GetMechanicalUnits()
        {
            MechanicalUnitCollection units = new MechanicalUnitCollection();
            foreach (KeyValuePair<string, string> unit in _state.MechanicalUnits)
            {
                units.Add(new MechanicalUnit(unit.Key, unit.Value));
            }
            return units;
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }
    }
}
