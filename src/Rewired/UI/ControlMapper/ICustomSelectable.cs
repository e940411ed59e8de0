using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper {
    /// <summary>
    /// An implementable interface that can be used to allow custom selectables to work with Control Mapper keyboard navigation.
    /// </summary>
    public interface ICustomSelectable : ICancelHandler {

        /// <summary>
        /// The disabled highlighted selected sprite to show when the Selectable is disabled and selected. 
        /// Only used when the Transition Mode is set to Sprite Swap.
        /// </summary>
        Sprite disabledHighlightedSprite { get; set; }

        /// <summary>
        /// The disabled highlighted selected color to tint the target graphic to when the Selectable is disabled and selected. 
        /// Only used when the Transition Mode is set to Color Tint.
        /// </summary>
        Color disabledHighlightedColor { get; set; }

        /// <summary>
        /// The disabled highlighted selected trigger to be fired when the Selectable is disabled and selected. Only used when the Transition Mode is set to Animation.
        /// </summary>
		string disabledHighlightedTrigger { get; set; }

        /// <summary>
        /// Define the automatic navigation behavior when Control Mapper uses Explicit navigation mode. If true Control Mapper will
        /// auto-navigate up until it finds a selectable. If false, and there is no explicitly set navigation in the Selectable, navigation
        /// will stop at the Selectable.
        /// </summary>
		bool autoNavUp { get; set; }

        /// <summary>
        /// Define the automatic navigation behavior when Control Mapper uses Explicit navigation mode. If true Control Mapper will
        /// auto-navigate down until it finds a selectable. If false, and there is no explicitly set navigation in the Selectable, navigation
        /// will stop at the Selectable.
        /// </summary>
		bool autoNavDown { get; set; }

        /// <summary>
        /// Define the automatic navigation behavior when Control Mapper uses Explicit navigation mode. If true Control Mapper will
        /// auto-navigate left until it finds a selectable. If false, and there is no explicitly set navigation in the Selectable, navigation
        /// will stop at the Selectable.
        /// </summary>
        bool autoNavLeft { get; set; }

        /// <summary>
        /// Define the automatic navigation behavior when Control Mapper uses Explicit navigation mode. If true Control Mapper will
        /// auto-navigate right until it finds a selectable. If false, and there is no explicitly set navigation in the Selectable, navigation
        /// will stop at the Selectable.
        /// </summary>
		bool autoNavRight { get; set; }

        /// <summary>
        /// Cancel button event to hook into the Selectable's OnCancel event.
        /// </summary>
		event UnityAction CancelEvent;
    }
}
