/*
 * Turns whiteboard JSON into objects the board can use. ParseFlowItem dispatches on the "type"
 * property. Drawable item types go through PrepareFrameworkElement, which picks a content class by
 * "elementType", deserializes into it and calls RenderContent to get a WPF element. Manipulation,
 * change, page, user, background and cursor messages are only deserialized into their element
 * classes. SerializeFlowItemContent replays a whole stored board through the instance events:
 * pages, then each item as a dropped element, then the selected page, then page backgrounds.
 */
using TELVAREN.Web.Flow.ApiModels;
using TELVAREN.WPF.Controls.DropLayer;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class FlowItemParser
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(FlowItemParser));

        public event DropLayerEventHandler Dropped;
        public event EventHandler<List<string>> AddPageEvent;
        public event EventHandler<BackgroundCollection> AddPageBgEvent;
        public event EventHandler<string> SelectedPageEvt;

        /// <summary>
        /// AddPageEvent, SelectedPageEvt and AddPageBgEvent are each skipped when they have no
        /// subscribers.
        /// </summary>
        public void SerializeFlowItemContent(WelvitorWhiteBoardFlowItem boardFlowItem)
        {
            if (AddPageEvent != null)
                AddPageEvent(this, boardFlowItem.pageCollection); //add the page first

            foreach (JObject obj in boardFlowItem.items)
            {
                var fel = ParseFlowItem(obj);
                // Only results that are FrameworkElements are dropped. Any other result, including
                // null, is only written to the console.
                if (fel != null && fel is FrameworkElement)
                {
                    Dropped(this, new DropLayerEventArgs(fel as FrameworkElement));
                }
                else
                {
                    Console.WriteLine("fel is null");
                }
            }

            if (SelectedPageEvt != null)
                SelectedPageEvt(this, boardFlowItem.selectedPageId);

            // The background collection also carries the selected page id. It is raised only when
            // the stored board has a background list.
            BackgroundCollection bgCollection = new BackgroundCollection();
            bgCollection.BgPages = boardFlowItem.pageBgCollection;
            bgCollection.selectedPageId = boardFlowItem.selectedPageId;
            if (bgCollection.BgPages != null)
            {
                if (AddPageBgEvent != null)
                    AddPageBgEvent(this, bgCollection);
            }
        }

        /// <summary>
        /// Converts JObject to FrameworkElement
        /// </summary>
        /// <param name="flowItem"></param>
        /// <returns></returns>
        public static object ParseFlowItem(JObject flowItem)
        {
            // Property gives null for a missing key, and the string cast of a null token is null.
            // So a message without "type" returns null, the same as one with an empty type.
            var type = (string)flowItem.Property("type");
            if (String.IsNullOrEmpty(type))
                return null;

            object fel = null;

            // Every incoming message is written to the console in full before dispatch.
            Console.WriteLine("Event type :{0}", type);
            Console.WriteLine("Received object {0}", flowItem);

            // The return type varies by message. Drawable types give a FrameworkElement or null,
            // the other listed types give a deserialized element object, and a type not listed
            // here gives null.
            switch (type)
            {
                case "manipulation":
                    fel = ManipulateFrameworkElement(flowItem);
                    break;
                case "image":
                case "video":
                case "polyline":
                case "document":
                case "youtube":
                case "text":
                    // Item types are dispatched again on "elementType", so a message of type
                    // "image" without elementType yields null.
                    fel = PrepareFrameworkElement(flowItem);
                    break;
                case "image-changed":
                case "video-changed":
                case "document-changed":
                    fel = HandleMediaChangeEvent(flowItem);
                    break;
                case "item-changed":
                    fel = HandleTextChangedEvent(flowItem);
                    break;
                case "remove":
                    fel = HandleItemRemoveEvents(flowItem);
                    break;
                case "page-add":
                    fel = HandlePageAddingEvents(flowItem);
                    break;
                case "page-delete":
                case "page-select":
                    fel = HandlePageManipulationEvents(flowItem);
                    break;
                case "USER_JOINED":
                case "USER_LEFT":
                    fel = HandleUserChangeEvent(flowItem);
                    break;
                case "bg-changed":
                    fel = HandlePageBgElements(flowItem);
                    break;
                case "update-cursor":
                    fel = HandleCursorChanges(flowItem);
                    break;
            }
            return fel;
        }

        /// <summary>
        /// Formats Framework Element using stroke points,type(image, video, document),coord Bounds
        /// </summary>
        /// <param name="flowItem"></param>
        /// <returns></returns>
        private static FrameworkElement PrepareFrameworkElement(JObject flowItem)
        {
            FrameworkElement fel = null;

            // An elementType value outside the five cases leaves fel null.
            JProperty elementType = flowItem.Property("elementType");
            if (elementType != null)
            {
                switch ((string)elementType.Value)
                {
                    case "polyline":
                        fel = ContentCreator<SimpleLine>(flowItem);
                        break;
                    case "image":
                        fel = ContentCreator<SimpleImage>(flowItem);
                        break;
                    case "youtube":
                    case "video":
                        // YouTube and plain video share SimpleVideo, whose RenderContent splits
                        // them again by ElementType.
                        fel = ContentCreator<SimpleVideo>(flowItem);
                        break;
                    case "text":
                        fel = ContentCreator<SimpleText>(flowItem);
                        break;
                    case "document":
                        fel = ContentCreator<SimpleDocument>(flowItem);
                        break;
                }
            }

            return fel;
        }

        /// <summary>
        /// Creates a media content based on the type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="flowItemContent"></param>
        /// <returns></returns>
        private static FrameworkElement ContentCreator<T>(JObject flowItemContent)
        {
            //media content should derive from iRenderContent
            IRenderContent media = flowItemContent.ToObject<T>() as IRenderContent;
            // T must implement IRenderContent. The JSON is first deserialized into T, and that
            // object then renders itself.
            return media.RenderContent();
        }

        /// <summary>
        /// Handles the item remove event
        /// </summary>
        /// <param name="removeItem"></param>        
        private static ItemRemoveElements HandleItemRemoveEvents(JObject removeItem)
        {            
            return removeItem.ToObject<ItemRemoveElements>();
        }

        /// <summary>
        /// Handles if a new page is added
        /// </summary>
        /// <param name="pageItem"></param>
        /// <returns></returns>
        private static PageAddingElements HandlePageAddingEvents(JObject pageItem)
        {
            return pageItem.ToObject<PageAddingElements>();
        }

        /// <summary>
        /// Handles if a page is deleted or a page is being selected
        /// </summary>
        /// <param name="pageItem"></param>
        /// <returns></returns>
        private static PageManipulationElements HandlePageManipulationEvents(JObject pageItem)
        {
            return pageItem.ToObject<PageManipulationElements>();
        }

        /// <summary>
        /// Reads the manipulation of a framework element - resize, rotate and move
        /// </summary>
        /// <param name="flowItem"></param>        
        private static ManipulationElements ManipulateFrameworkElement(JObject flowItem)
        {
            ManipulationElements manipulationElement = null;
            try
            {
                // Only this handler catches deserialization errors, returning null on failure. The
                // other ToObject handlers let the exception reach the caller of ParseFlowItem.
                manipulationElement = flowItem.ToObject<ManipulationElements>();
            }
            catch (Exception ex)
            {
                log.Debug("FlowItemParser::ManipulateFrameworkElement:Error while processing manipulation elements");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            return manipulationElement;
        }

        /// <summary>
        /// Handles the media change event
        /// </summary>
        /// <param name="flowItem"></param>
        /// <returns></returns>
        private static MediaChangedElements HandleMediaChangeEvent(JObject flowItem)
        {
            return flowItem.ToObject<MediaChangedElements>();
        }

        /// <summary>
        /// Handles the text change event
        /// </summary>
        /// <param name="textItem"></param>
        private static SimpleText HandleTextChangedEvent(JObject textItem)
        {
            // Unlike the "text" item type, an item change is returned as deserialized SimpleText
            // data without calling RenderContent.
            return textItem.ToObject<SimpleText>();
        }

        /// <summary>
        /// Handles the users change event
        /// </summary>
        /// <param name="userItem"></param>
        private static UserChangedElements HandleUserChangeEvent(JObject userItem)
        {
            return userItem.ToObject<UserChangedElements>();
        }

        /// <summary>
        /// Handles the pageBg change event
        /// </summary>
        /// <param name="pageBgItem"></param>
        private static PageBackgroundElements HandlePageBgElements(JObject pageBgItem)
        {
            return pageBgItem.ToObject<PageBackgroundElements>();
        }

        /// <summary>
        /// Handle the mouse pointer coordinates
        /// </summary>
        /// <param name="mouseChangedItem"></param>
        /// <returns></returns>
        private static MousePointerElements HandleCursorChanges(JObject mouseChangedItem)
        {
            return mouseChangedItem.ToObject<MousePointerElements>();
        }
    }
}
