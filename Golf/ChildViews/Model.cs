/*
 * The sizes a child view can take, and the contract for a child view that holds content, has a
 * title and a sort index, and can be maximized, minimized, reset, moved or resized, and shown or
 * hidden.
 */
using Golf.Core;
using BrisaVo.Model;

namespace Golf.ChildViews
{
    public enum ChildViewProportion
    {
        Big,
        Normal,
        Small,
        Side,
        Bottom
    }

    public interface IChildView: IContentHolder
    {
		ChildViewProportion Proportion { get; }
		int SortIndex { get; }
        string Title { get; }

        bool IsMaximized { get; }

        void Maximize();
        void Minimize();

        void Reset();
        void ChangeSizeLocation(SizeLocation toSizeLocation);
        bool ChangeVisibility(bool isVisible);
    }
}
