// Anchors a widget above or below another (shared by the dialogs).
using UnityEngine;

public class DlgLayoutUtil {
	/// <summary>
	/// Both edges are anchored to the target's top (relative 1), so the widget keeps its height and
	/// sits margin above. With height 40 and margin 10, its bottom is 10 and its top 50 above the
	/// target's top.
	/// </summary>
	public static void PutAbove( UIWidget widget, Transform target, int margin ) {
		int height = widget.height;
		widget.topAnchor.target = target;
		widget.topAnchor.relative = 1;
		widget.topAnchor.absolute = margin + height;
			
		widget.bottomAnchor.target = target;
		widget.bottomAnchor.relative = 1;
		widget.bottomAnchor.absolute = margin;
	}
	
	/// <summary>
	/// This is the mirror case: both edges are anchored to the target's bottom, the top at margin
	/// below it and the bottom at margin plus height below it.
	/// </summary>
	public static void PutBelow( UIWidget widget, Transform target, int margin ) {
		int height = widget.height;
		widget.topAnchor.target = target;
		widget.topAnchor.relative = 0;
		widget.topAnchor.absolute = -margin;
			
		widget.bottomAnchor.target = target;
		widget.bottomAnchor.relative = 0;
		widget.bottomAnchor.absolute = -( margin + height );
	}
}
