/*
 * Hosts an ItemCanvas of movable items and turns mouse, touch and manipulation input into
 * selection and transform events, listening either on itself or on a given window. Mouse drags run
 * through HandleDown, HandleMove and HandleUp, which key the pressed element by device id in
 * ClickedItems. Touch gestures run through ManipulationStarting, HandleManipulation and
 * ManipulationCompleted, which snapshot render transforms in MultiTransform so that before/after
 * pairs can be reported when a gesture ends. Items inside groups are moved and selected through
 * their top-most GroupCanvas. Add wraps each element that is not already a group, or inside one,
 * in a fixed GroupCanvas.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using log4net;
using System.Linq;
using System.Windows.Documents;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls.Player;
using AdvancedMenu = TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.AbstractMenu;

namespace TELVAREN.QUATELOR.ScratchPad.Composition
{
	public class NCanvas : Grid, INCanvas
	{
		#region Constructor
		public NCanvas() : this(null)
		{ }

		/// <summary>
		/// When root is given, all input handlers go on that window instead of this grid, so
		/// presses and gestures that start outside the canvas are still seen; otherwise RootWindow
		/// stays null.
		/// </summary>
		public NCanvas(Window root)
		{
			//Initialize local properties
			ItemCanvas = new ItemCanvas();
			// Keyed by the manipulation source, this holds render-transform snapshots from
			// ManipulationStarting until ManipulationCompleted reads and removes them.
			MultiTransform = new Dictionary<FrameworkElement, IList<TransformBeforeAfter>>();
			// These limits are used by HandleManipulation against the item's transformed bounding
			// box.
			MinScaleSize = new Size(60, 60);
			MaxScaleSize = new Size(3000, 3000);

			// Maps an input device id to the element it pressed; the mouse uses id 0 and touches
			// use their TouchDevice id.
			ClickedItems = new Dictionary<int, FrameworkElement>();

			//Set the background to white, so it can work as blind background
			Background = Brushes.White;

			FrameworkElement hookTo = this;
			if (root != null)
			{
				RootWindow = root;
				hookTo = root;
			}

			//Add event listener to detect touch down/move/up
			hookTo.MouseDown += new MouseButtonEventHandler(NCanvas_MouseDown);
			hookTo.MouseMove += new MouseEventHandler(NCanvas_MouseMove);
			hookTo.MouseUp += new MouseButtonEventHandler(NCanvas_MouseUp);

			hookTo.TouchDown += new EventHandler<TouchEventArgs>(NCanvas_TouchDown);
			hookTo.TouchUp += new EventHandler<TouchEventArgs>(NCanvas_TouchUp);

			//We need the following events to detect item transformation, even when the transformation source is outside of this NCanvas object.
			hookTo.PreviewTouchDown += new EventHandler<TouchEventArgs>(HookTo_PreviewTouchDown);
			hookTo.ManipulationStarting += new EventHandler<ManipulationStartingEventArgs>(NCanvas_ManipulationStarting);
			hookTo.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(NCanvas_ManipulationDelta);
			hookTo.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(NCanvas_ManipulationCompleted);
		}
		#endregion // Constructor

		#region Public Members
		public bool IsSelectEnabled { get; set; }
		public Size MinScaleSize { get; set; }
		public Size MaxScaleSize { get; set; }
		public FrameworkElement SelectedItem { get; set; }

		public ItemCanvas ItemCanvas
		{
			get { return _ItemCanvas; }
			// Replaces the inner canvas as a child of this grid, pushes it below the other
			// children and gives it a white background when none is set, so empty areas still take
			// hit tests.
			set
			{
				//Remove the old ones
				if (_ItemCanvas != null)
				{
					this.Children.Remove(_ItemCanvas);
				}

				_ItemCanvas = value;
				this.Children.Add(_ItemCanvas);

                _ItemCanvas.AdjustZOrder(RelativeZPosition.Below);

                if (_ItemCanvas.Background == null)
				{
					_ItemCanvas.Background = Brushes.White;
				}
			}
		}

		public Grid BaseGrid { get { return this; } }

		/// <summary>
		/// This is the live child collection of the inner canvas, the same one that Add and Remove
		/// change.
		/// </summary>
		public UIElementCollection Items
		{
			get { return ItemCanvas.Children; }
		}
		#endregion // Public Members

		#region Event Handler - NCanvas
		public event ItemSelectedEventHandler ItemSelected;
		public event EventHandler ItemDeselected;
		public event ItemTransformedEventHandler ItemTransformed;
		public event ItemTransformedEventHandler ItemTransformCompleted;
		public event ItemAddedEventHandler ItemAdded;
		public event EventHandler ItemRemoved;
		public event LockedItemSelectedEventHandler LockedItemSelected;
		#endregion // Event Handler - NCanvas


		#region Data Members
		public Window RootWindow { get; set; }
		private IDictionary<int, FrameworkElement> ClickedItems;

		/// <summary>
		/// LastMousePosition is the previous move point, used for per-move offsets; DownPosition is
		/// the press point, used by the click test in HandleUp.
		/// </summary>
		private Point LastMousePosition;
		private Point DownPosition;

		private Vector TotalTranslate;
		private Vector TotalScale;
		private double TotalRotate;

		private IDictionary<FrameworkElement, IList<TransformBeforeAfter>> MultiTransform;
		private ItemCanvas _ItemCanvas;
		/// <summary>
		/// Holds the sum of mouse-drag offsets since the last press; HandleUp reports it as one
		/// translation when the mouse is released.
		/// </summary>
		private Point TotalMove;
		protected static readonly ILog log = LogManager.GetLogger(typeof(NCanvas));

		#endregion // Data Members


		#region ManipulationEvents
		/// <summary>
		/// Marking the preview event handled for document viewers and video controls keeps the
		/// bubbling TouchDown handler from running, so touching them neither selects nor deselects
		/// items.
		/// </summary>
		void HookTo_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			//If there is any video component involved, We Fired the Previewtouchdown Event Before touchdown event, to avoid unwanted external ncanvas behaviours
			if (e.Source is OfficeViewer || e.Source is NVideo || e.Source is HttpsVideo)
				e.Handled = true;
		}

		/// <summary>
		/// Snapshots render transforms when a gesture begins on an item, then routes the gesture's
		/// deltas into this canvas's coordinates. A null source, or one that refuses transforms,
		/// returns before ManipulationContainer is set.
		/// </summary>
		void NCanvas_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
		{
			if (e.Source == null)
				return;

			if (e.Source is ICanIgnoreTransform && !((ICanIgnoreTransform)e.Source).IsTransformAllowed)
				return;

			if (e.Source != this && e.Source != this.ItemCanvas)
			{
				if (e.Source is FrameworkElement && !(e.Source is Window))
				{
					// Items qualify when selection is enabled or, with selection off, when the
					// source is a UserControl other than NVideo; the same test recurs in the other
					// handlers.
					if (IsSelectEnabled || (e.Source is UserControl && !(e.Source is NVideo)))
					{
						FrameworkElement o = e.Source as FrameworkElement;

                        //Ignore if parent is not top-most element (On touch event, it will rise somewhere in the middle of ncanvas & the intentional object)
                        if (o == null)
                            return;

                        if (o.Parent == null || o.Parent is Window)
                            return;

						// A snapshot is taken once per source, so a repeated starting event for
						// the same source keeps the first one.
						if (!MultiTransform.ContainsKey(o))
						{
							// A menu is replaced by its selected item, but the snapshot is still
							// stored under the menu itself, because ManipulationCompleted looks
							// entries up by e.Source.
							if (o is AdvancedMenu)
							{
								o = ((AdvancedMenu)o).SelectedItem;
							}
							if (o == null)
								return;

                            if (o != null && (o is GroupCanvas || (o.Parent != null && o.Parent is GroupCanvas)))
							{
								if (o.Parent != null && o.Parent is GroupCanvas)
								{
									o = GroupCanvas.GetTopMostGroupParent(o.Parent as GroupCanvas);
								}
								// Every element in the top-most group's tree is recorded, so a
								// whole group's move is reported as one set of before/after pairs.
								IList<FrameworkElement> elements = GroupCanvas.GetAllTreeChildren(o as GroupCanvas);
								IList<TransformBeforeAfter> multiTransformList = new List<TransformBeforeAfter>();
								foreach (FrameworkElement element in elements)
								{
									multiTransformList.Add(new TransformBeforeAfter(element, element.RenderTransform.Clone()));
								}

								MultiTransform.Add(e.Source as FrameworkElement, multiTransformList);
							}
							else
							{

								//Copy original transform , in order to has it restored when undo is called.
								MultiTransform.Add(e.Source as FrameworkElement,
												new List<TransformBeforeAfter>()
                                                     {
                                                         new TransformBeforeAfter(
                                                             o,
                                                             o.RenderTransform.Clone())
                                                     });
							}
						}
					}
				}
			}

			// Setting the container makes delta and origin values relative to this canvas; marking
			// the event handled stops it from bubbling further.
			e.ManipulationContainer = this;
			e.Handled = true;
		}

        /// <summary>
        /// Forwards each gesture step and its origin to HandleManipulation; sources that are not
        /// UIElements are ignored.
        /// </summary>
        void NCanvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.Source is UIElement)
            {
                HandleManipulation(e.Source as UIElement, e.DeltaManipulation, e.ManipulationOrigin);
            }
        }

		/// <summary>
		/// Finishes the snapshot taken in ManipulationStarting: it records each owner's current
		/// transform as TransformAfter, reports the pairs with the total manipulation, and drops
		/// the entry. A source with no snapshot raises nothing.
		/// </summary>
		void NCanvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			if (e.Source is ICanIgnoreTransform && !((ICanIgnoreTransform)e.Source).IsTransformAllowed)
				return;

			//Manipulation completed (Mouse Up ) , fire Event to store the last manipulation state
			if (e.Source != this && e.Source != this.ItemCanvas)
			{
				if (e.Source is FrameworkElement && !(e.Source is Window))
				{
					if (IsSelectEnabled || (e.Source is UserControl && !(e.Source is NVideo)))
					{
						if (MultiTransform.ContainsKey(e.Source as FrameworkElement))
						{
							FrameworkElement o = e.Source as FrameworkElement;

							foreach (TransformBeforeAfter transformBeforeAfter in MultiTransform[o])
								transformBeforeAfter.TransformAfter = transformBeforeAfter.Owner.RenderTransform.Clone();

							// The event names the top-most group, but the dictionary entry is
							// still removed under the original source key.
							FrameworkElement removeKey = o;

                            if (removeKey.Parent != null && removeKey.Parent is GroupCanvas)
                                removeKey = GroupCanvas.GetTopMostGroupParent(o.Parent as GroupCanvas);

                            OnItemTransformedCompleted(this,
                                                       new ItemTransformedEventArgs(MultiTransform[o])
                                                           {
                                                               TransformedItem = removeKey,
                                                               PointerPos = e.ManipulationOrigin,
                                                               Delta = e.TotalManipulation
                                                           });


                            MultiTransform.Remove(o);
						}
					}
				}
			}
		}
		#endregion // ManipulationEvents


		#region Private Members
		/// <summary>
		/// Applies one gesture step to the touched item. Locked items, judged by their top-most
		/// group, are left untouched. Rotation and translation pass through unchanged, while the
		/// scale is checked against MinScaleSize and MaxScaleSize using the item's transformed
		/// bounds. The transform then goes to the item or its top-most group, and ItemTransformed
		/// reports the delta that TransformHelper returned.
		/// </summary>
		public void HandleManipulation(UIElement target, ManipulationDelta delta, Point origin)
		{
			if (target is ICanIgnoreTransform && !((ICanIgnoreTransform)target).IsTransformAllowed)
				return;


			//Might not be the one that we want,.. This also happens when we use mouse
			if (target != this && target != this.ItemCanvas)
			{
				if (target is FrameworkElement && !(target is Window))
				{
					if (IsSelectEnabled || (target is UserControl && !(target is NVideo)))
					{
						FrameworkElement o = target as FrameworkElement;
						FrameworkElement guardRemoveElement = o;
						if (o.Parent != null && o.Parent is GroupCanvas)
						{
							GroupCanvas topMost = GroupCanvas.GetTopMostGroupParent(guardRemoveElement.Parent as GroupCanvas);
							if (topMost != null)
								guardRemoveElement = topMost;
						}

						if (guardRemoveElement is ILockable && ((ILockable)guardRemoveElement).IsLocked)
						{
							return;
						}

						if (o is AdvancedMenu)
						{
							o = ((AdvancedMenu)o).SelectedItem;
						}

						if (o == null)
							return;

						double rotate = 0.0;
						Vector scale = new Vector(1.0, 1.0);
						Vector move = new Vector(0, 0);

						rotate = delta.Rotation;
						scale = delta.Scale;
						move = delta.Translation;

						//Retrieve the appropriate size of the bounding box based on its render transform
						Rect rect = new Rect(0, 0, o.Width, o.Height);
						// TransformBounds gives the axis-aligned box of the item after its current
						// rotation and scale, so the limits apply to its visible extent.
						rect = o.RenderTransform.TransformBounds(rect);
						Size resultingSize = new Size(rect.Width * scale.X, rect.Height * scale.Y);

						//Min check
						if (resultingSize.Width < MinScaleSize.Width)
						{
							// The replacement factor is the minimum divided by the would-be size,
							// applied to both axes; for example, a box 50 wide with delta scale
							// 0.9 would be 45 wide, so scale becomes 60/45, about 1.33.
							double val = MinScaleSize.Width / resultingSize.Width;
							scale = new Vector(val, val);
						}
						else if (resultingSize.Height < MinScaleSize.Height)
						{
							// Height is checked only when width passed, because these branches
							// form one else-if chain.
							double val = MinScaleSize.Height / resultingSize.Height;
							scale = new Vector(val, val);
						}

						//Max check
						else if (resultingSize.Width > MaxScaleSize.Width)
						{
							double val = MaxScaleSize.Width / MaxScaleSize.Width;
							scale = new Vector(val, val);
						}
						else if (resultingSize.Height > MaxScaleSize.Height)
						{
							double val = MaxScaleSize.Height / MaxScaleSize.Height;
							scale = new Vector(val, val);
						}

						if (o != null)
						{
							ManipulationDelta transformed = null;

							// A child of a group is not transformed on its own; its top-most group
							// moves as a whole, and a null top-most group leaves transformed null.
							if (o is GroupCanvas || (o.Parent != null && o.Parent is GroupCanvas))
							{
								if (o.Parent != null && o.Parent is GroupCanvas)
								{
									o = GroupCanvas.GetTopMostGroupParent(o.Parent as GroupCanvas);
								}

								if (o != null)
									transformed = TransformHelper.TransformGroup(o as GroupCanvas, move.X, move.Y, rotate, scale.X, scale.X, origin);
							}
							else
							{
								transformed = TransformHelper.Transform(o, move.X, move.Y, rotate, scale.X, scale.X, origin);
							}
							// This is raised even when no transform was applied, in which case the
							// arguments carry a null delta.
							OnItemTransformed(this,
											new ItemTransformedEventArgs(o, transformed, origin));
						}
					}
				}
			}
		}

		/// <summary>
		/// Mouse input is recorded under device id 0, which HandleMove and the drag total in
		/// HandleUp rely on.
		/// </summary>
		private void NCanvas_MouseDown(object sender, MouseButtonEventArgs e)
		{
			HandleDown(e.Source, e.GetPosition(this), 0);
		}

		private void NCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			HandleMove(e.GetPosition(this));
		}

		private void NCanvas_MouseUp(object sender, MouseButtonEventArgs e)
		{
			HandleUp(0, e.GetPosition(this), true);
		}

		private void NCanvas_TouchUp(object sender, TouchEventArgs e)
		{
			// Touch releases that come from a scroll viewer are skipped, which leaves any pressed
			// entry in place.
			if (e.OriginalSource is ScrollViewer)
				return;

			HandleUp(e.TouchDevice.Id, e.GetTouchPoint(this).Position, true);
		}

		private void NCanvas_TouchDown(object sender, TouchEventArgs e)
		{
			HandleDown(e.Source, e.GetTouchPoint(this).Position, e.TouchDevice.Id);
		}

		/// <summary>
		/// Raises ItemDeselected, which also clears SelectedItem.
		/// </summary>
		public void DeselectAll()
		{
			OnItemDeselected(this, EventArgs.Empty);
		}

		/// <summary>
		/// Records which item a press landed on. Text runs map to their TextBlock and grouped items
		/// to their top-most group, and a locked group raises LockedItemSelected instead. Presses
		/// on the background, on elements whose parent is an NCanvas or a window, or on items that
		/// are not selectable raise ItemDeselected. Otherwise the element is stored under the
		/// device id and the press position resets move tracking.
		/// </summary>
		private void HandleDown(object source, Point pos, int id)
		{
			// Inline is tested apart from the other conditions because text runs are not
			// FrameworkElements.
			if (source != null &&
			    ((!(source is ICanIgnoreTransform) || ((ICanIgnoreTransform)source).IsTransformAllowed) && (source is FrameworkElement)) ||
			    (source is Inline))
			{
				if (source is Inline)
				{
					source = (source as Inline).Parent as TextBlock;
				}

				if (source == null)
					return;

				if ((source as FrameworkElement).Parent is GroupCanvas)
				{
					GroupCanvas topParent = GroupCanvas.GetTopMostGroupParent((source as FrameworkElement).Parent as GroupCanvas);
					source = topParent;

					if (topParent != null)
						if (((ILockable)topParent).IsLocked)
						{
							OnLockedItemSelected(this, new LockedItemSelectedEventArgs(topParent));
							return;
						}
				}

				if (source != this && source != this.ItemCanvas)
				{
					if (source is FrameworkElement && !(source is Window))
					{
						if (IsSelectEnabled || (source is UserControl && !(source is NVideo)))
						{
							if (source is FrameworkElement && (source as FrameworkElement).Parent != null &&
							    ((source as FrameworkElement).Parent is NCanvas ||
							     (source as FrameworkElement).Parent is Window))
							{
								OnItemDeselected(this, EventArgs.Empty);
								return;
							}

							// A second press from the same device before its release keeps the
							// element from the first press.
							if (!ClickedItems.ContainsKey(id))
							{
								ClickedItems.Add(id, source as FrameworkElement);
							}

							LastMousePosition = pos;
							DownPosition = pos;
							TotalMove = new Point();
							return;
						}
					}
				}

				OnItemDeselected(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Drags only the mouse entry; touch moves are not handled here. The step is the distance
		/// from the last position; for example, last (10,10) and now (13,8) move the item by
		/// (3,-2).
		/// </summary>
		private void HandleMove(Point pos)
		{
			if (ClickedItems.ContainsKey(0 /*Mouse use index 0*/))
			{
				FrameworkElement target = ClickedItems[0];

				Point offset = pos;
				double x = offset.X - LastMousePosition.X;
				double y = offset.Y - LastMousePosition.Y;

				ManipulationDelta transformed = null;

				if (ClickedItems[0].Parent is GroupCanvas)
				{
					//If this is a group
					target = GroupCanvas.GetTopMostGroupParent(ClickedItems[0].Parent as GroupCanvas);
					transformed = TransformHelper.TransformGroup(target as GroupCanvas, x, y);
				}
				else
				{
					transformed = TransformHelper.Transform(target, x, y);
				}

				// Accumulated so that HandleUp can report the whole drag as one completed
				// transform.
				TotalMove.X += x;
				TotalMove.Y += y;

				LastMousePosition = pos;
				OnItemTransformed(this, new ItemTransformedEventArgs(target, transformed, pos));
			}
		}

		/// <summary>
		/// Ends a press for the given device. A release within 5 pixels of the press on each axis
		/// counts as a click and selects the item; videos are then released and the entry removed.
		/// For the mouse, a non-zero drag total also raises ItemTransformCompleted.
		/// </summary>
		private void HandleUp(int id, Point pos, bool isInteraction)
		{
			if (ClickedItems.ContainsKey(id))
			{
				FrameworkElement target = ClickedItems[id];

				if (ClickedItems[id].Parent is GroupCanvas)
				{
					target = GroupCanvas.GetTopMostGroupParent(ClickedItems[id].Parent as GroupCanvas);
				}

				// For example, pressed at (100,100) and released at (104,97) gives offsets 4 and
				// 3, which is a click; released at (106,100) gives 6 on X, so nothing is selected.
				if (Math.Abs(DownPosition.X - pos.X) <= 5 && Math.Abs(DownPosition.Y - pos.Y) <= 5)
				{
					// the mouse was clicked, not moved. so we select the element
					if (ItemCanvas.Children.Contains(target))
					{
						if (isInteraction)
						{
							// Selection requires the target to be a direct child of the item
							// canvas; the arguments carry the top group and the element that was
							// pressed.
							OnItemSelected(this, new ItemSelectedEventArgs(target, ClickedItems[id]));
						}
					}
				}

				//Dirty solution - Stop group that contains video
				if (ClickedItems[id] is GroupCanvas)
				{
					foreach (FrameworkElement e in GroupCanvas.GetAllTreeChildren(ClickedItems[id] as GroupCanvas))
					{
						if (e is IVideo)
						{
							(e as IVideo).Release();
						}
					}
				}

				//Do not forget to release video reference
				if (ClickedItems[id] is IVideo)
				{
					(ClickedItems[id] as IVideo).Release();

				}

				// Removed before the completed event is raised, so handlers see no press in
				// progress for this device.
				ClickedItems.Remove(id);

				// Drag totals are tracked only for the mouse, so a touch release does not raise
				// this completed event here.
				if (id == 0)
				{
					if (TotalMove.X != 0 || TotalMove.Y != 0)
					{
						OnItemTransformedCompleted(this, new ItemTransformedEventArgs(target, new ManipulationDelta(new Vector(TotalMove.X, TotalMove.Y), 0,
																		new Vector(1, 1),
																		new Vector(1, 1)), pos));
					}
				}
			}
		}
		#endregion // Private Members



		#region Public Methods
		/// <summary>
		/// The item canvas Tag serves as the page identifier; Add copies the same value onto new
		/// local elements.
		/// </summary>
		public string GetIdentifier()
		{
			if (ItemCanvas.Tag == null)
			{
				return "";
			}
			else
			{
				return ItemCanvas.Tag.ToString();
			}
		}

		/// <summary>
		/// Adds the element as an undoable item.
		/// </summary>
		public void Add(FrameworkElement e)
		{
			Add(e, true);
		}

		/// <summary>
		/// Adds an element to the item canvas and enables manipulation on it, unless it is a
		/// browser control or an EyeSIGHTInterface, or a group holding a browser control. Loose
		/// elements are wrapped in a fixed GroupCanvas that shares their Tag, and ItemAdded reports
		/// that wrapper. An element already on the canvas is not added again and raises no event.
		/// </summary>
		public void Add(FrameworkElement e, bool isUndoable)
		{
			if (!(e is InternetBrowserCef) && !GroupCanvas.ContainsElementType(e as GroupCanvas, typeof(InternetBrowserCef)) &&
                !(e is EyeSIGHTInterface))
			{
				//Enable item transform
				e.IsManipulationEnabled = true;
			}

			// For a group, its first tree child decides whether a close listener is attached, so a
			// wrapped video can still be reported as removed when it is closed.
			FrameworkElement hierarchyTarget = e;
			if (e is GroupCanvas)
			{
				IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(e as GroupCanvas);
				if (list.Count > 0)
				{
					hierarchyTarget = list[0];
				}
			}

			// Only undoable additions listen for a video closing, which then raises ItemRemoved.
			if (hierarchyTarget is ClosableVideo & isUndoable)
			{
				(hierarchyTarget as ClosableVideo).Closed += new EventHandler(ClosableVideo_Closed);
			}

			if (!(e is GroupCanvas) && !(e.Parent is GroupCanvas))
			{
				// GROUP-CANVAS ELEMENT SUTFF
				e.AdjustZOrder(RelativeZPosition.Top);

				// if the tag is null, this element is local element
				// if the tag is not null, that means this was added by getting the undo history from the server
				// so this is not the local one
				if (e.Tag == null)
				{
					// A new GUID gives the element an identity that its wrapper group also takes.
					e.Tag = Guid.NewGuid().ToString();

					// set attached property
					UIElementProperties.SetIsLocalElement(e, true);

					// Copy the idenfitier from the page 
					if (ItemCanvas.Tag != null)
					{
						UIElementProperties.SetPageProperty(e, ItemCanvas.Tag.ToString());
					}
				}
				else
				{
					UIElementProperties.SetIsLocalElement(e, false);
				}

				// the only way to sync an object is using the tag, and creating groupcanvas from it
				GroupCanvas groupCanvas = new GroupCanvas {Tag = e.Tag};
				groupCanvas.Add(e);
				groupCanvas.IsFixedGroup = true;
				// From here on, e is the wrapper, so the canvas holds the group and events report
				// the group.
				e = groupCanvas;
			}

			try
			{
				if (!ItemCanvas.Children.Contains(e))
				{
					ItemCanvas.Children.Add(e);
					e.AdjustZOrder(RelativeZPosition.Top);

					if (ItemAdded != null)
					{
						ItemAdded(this, new ItemAddedEventArgs(e, ItemCanvas, isUndoable));
					}
				}
			}
			catch (Exception) { }
		}

		
		/// <summary>
		/// Reports the closed video itself as the removed item, with null event arguments.
		/// </summary>
		void ClosableVideo_Closed(object sender, EventArgs e)
		{
			if (ItemRemoved != null)
			{
				ItemRemoved(sender, null);
			}
		}

		/// <summary>
		/// Removes the element from the item canvas; ItemRemoved, sent with the element as sender
		/// and null arguments, fires only when canBroadcast is true.
		/// </summary>
		public void Remove(FrameworkElement e, bool canBroadcast)
		{
			ItemCanvas.Children.Remove(e);

			if (canBroadcast && ItemRemoved != null)
			{
				ItemRemoved(e, null);
			}
		}
		#endregion // Public Methods

		#region Event Invokers
		/// <summary>
		/// SelectedItem is updated before handlers run, so handlers can read it.
		/// </summary>
		protected virtual void OnItemSelected(object sender, ItemSelectedEventArgs args)
		{
			SelectedItem = args.SelectedItem;

			if (ItemSelected != null)
			{
				ItemSelected(sender, args);
			}
		}

		protected virtual void OnLockedItemSelected(object sender, LockedItemSelectedEventArgs args)
		{
			if (LockedItemSelected != null)
			{
				LockedItemSelected(sender, args);
			}
		}

		void OnItemDeselected(object sender, EventArgs args)
		{
			SelectedItem = null;

			if (ItemDeselected != null)
			{
				ItemDeselected(sender, args);
			}
		}

		void OnItemTransformed(object sender, ItemTransformedEventArgs args)
		{
			if (ItemTransformed != null)
			{
				ItemTransformed(sender, args);
			}
		}

		void OnItemTransformedCompleted(object sender, ItemTransformedEventArgs args)
		{
			if (ItemTransformCompleted != null)
			{
				ItemTransformCompleted(sender, args);
			}
		}
        #endregion // Event Invokers

        #region INCanvas Impl.
        /// <summary>
        /// Explicit interface member that hit-tests this grid using the base Grid logic.
        /// </summary>
        IInputElement INCanvas.InputHitTest(Point p)
        {
            return base.InputHitTest(p);
        }
		#endregion // INCanvas Impl.

		public void Select(GroupCanvas group)
		{
			Select(group, false);
		}

		/// <summary>
		/// Selects a non-empty group that sits directly on the item canvas, ignoring null and other
		/// groups; immediately is passed on as SelectImmediately.
		/// </summary>
		public void Select(GroupCanvas group, bool immediately)
		{
			if (group != null)
				if (group.Count > 0)
				{
					if (ItemCanvas.Children.Contains(group))
					{
						OnItemSelected(this,
										new ItemSelectedEventArgs(group, group) {SelectImmediately = immediately});
					}
				}
		}
	}
}
