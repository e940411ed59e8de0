// Stand-in for the Rewired input library (Rewired): one player whose keyboard and mouse maps bind
// keys to actions, read from the engine stand-in's key and button state, so that a binding
// replaced through the map changes what a key does. ReInput.Initialize takes the Input Manager's
// settings: the actions and the default bindings.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse
    }

    public enum Pole
    {
        Positive,
        Negative
    }

    public enum ModifierKeyFlags
    {
        None
    }

    public class ActionElementMap
    {
        public int id;
        public int actionId;
        public KeyCode keyCode;
        public Pole axisContribution;
    }

    public class ElementAssignment
    {
        public readonly KeyCode keyboardKey;
        public readonly int actionId;
        public readonly Pole axisContribution;
        public readonly int elementMapId;

        public ElementAssignment(KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, int elementMapId)
        {
            this.keyboardKey = keyboardKey;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementMapId = elementMapId;
        }
    }

    public class ControllerMap
    {
        internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        public IEnumerable<ActionElementMap> GetElementMapsWithAction(string actionName)
        {
            int actionId = ReInput.mapping.GetActionId(actionName);
            return elementMaps.Where(m => m.actionId == actionId);
        }

        /// <summary>
        /// Rebinds the element map of the assignment's id.
        /// </summary>
        public bool ReplaceElementMap(ElementAssignment assignment)
        {
            ActionElementMap map = elementMaps.FirstOrDefault(m => m.id == assignment.elementMapId);
            if (map == null)
            {
                return false;
            }
            map.keyCode = assignment.keyboardKey;
            map.actionId = assignment.actionId;
            map.axisContribution = assignment.axisContribution;
            return true;
        }
    }

    public class Player
    {
        public readonly string name;
        public readonly ControllerHelper controllers = new ControllerHelper();

        internal Player(string name)
        {
            this.name = name;
        }

        private IEnumerable<ActionElementMap> Bindings(string actionName)
        {
            return controllers.maps.all.Values.SelectMany(m => m.GetElementMapsWithAction(actionName));
        }

        public bool GetButtonDown(string actionName)
        {
            return Bindings(actionName).Any(m => Input.GetKeyDown(m.keyCode));
        }

        /// <summary>
        /// The held keys of the action, +1 each on its positive pole and -1 on its negative one.
        /// </summary>
        public float GetAxis(string actionName)
        {
            float value = Bindings(actionName).Where(m => Input.GetKey(m.keyCode)).Sum(m => m.axisContribution == Pole.Positive ? 1f : -1f);
            return Mathf.Clamp(value, -1f, 1f);
        }

        public class ControllerHelper
        {
            public readonly MapHelper maps = new MapHelper();
        }

        public class MapHelper
        {
            internal readonly Dictionary<ControllerType, ControllerMap> all = new Dictionary<ControllerType, ControllerMap>();

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int mapId)
            {
                return all[controllerType];
            }
        }
    }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();

        /// <summary>
        /// Loads the Input Manager's settings: a player, the actions, and each binding's
        /// controller, action, key and pole. Bindings made before are dropped.
        /// </summary>
        public static void Initialize(string playerName, string[] actions, params (ControllerType controller, string action, KeyCode key, Pole pole)[] bindings)
        {
            mapping.actions = actions.ToList();
            Player player = new Player(playerName);
            foreach (var binding in bindings)
            {
                if (!player.controllers.maps.all.TryGetValue(binding.controller, out ControllerMap map))
                {
                    player.controllers.maps.all[binding.controller] = map = new ControllerMap();
                }
                map.elementMaps.Add(new ActionElementMap { id = map.elementMaps.Count, actionId = mapping.GetActionId(binding.action), keyCode = binding.key, axisContribution = binding.pole });
            }
            players.player = player;
        }

        public class PlayerHelper
        {
            internal Player player;

            public Player GetPlayer(string name)
            {
                return player != null && player.name == name ? player : null;
            }
        }

        public class MappingHelper
        {
            internal List<string> actions = new List<string>();

            public int GetActionId(string actionName)
            {
                return actions.IndexOf(actionName);
            }
        }
    }
}
