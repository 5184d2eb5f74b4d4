/*
 * Exercises the widget node tree: vertical layout of a linked list, an attribute slot shared
 * through a subtree, and removal of nodes and images. Every test builds its nodes under a new root
 * from Root, inside a Game that is disposed at the end.
 */
using UnityEngine;
using Xunit;

// The node tree under widgets, built under a group of its own in a started game.
public class UICoreTests
{
    /// <summary>
    /// Creates a parentless node spanning the camera viewport and registers it as a render group at
    /// the given priority, Dialog by default.
    /// </summary>
    internal static UINode Root(string _ID, UIPriority _Priority = UIPriority.Dialog)
    {
        UINode root = UINode.Create(null, _ID, UICamera.viewPort);
        UIRender.RegisterGroup(root, UICamera.viewPort, _Priority);
        return root;
    }

    [Fact]
    public void LinkedListStacksItsChildrenAndFollowsTheirSizes()
    {
        using (var game = new Game())
        {
            // The height starts at 0; after CommitChanges it comes from the children.
            UILinkedList list = UILinkedList.Create(Root("core"), "list", new Rect(10, 20, 200, 0), UILinkedList.Direction.Vertical);
            UINode a = UINode.Create(list, "a", new Rect(0, 0, 200, 10));
            UINode b = UINode.Create(list, "b", new Rect(0, 0, 200, 20));
            UINode hidden = UINode.Create(list, "hidden", new Rect(0, 0, 200, 40));
            UINode c = UINode.Create(list, "c", new Rect(0, 0, 200, 30));
            hidden.gameObject.SetActive(false);
            list.CommitChanges();
            // The inactive child takes no space: a at 0, b at 0 + 10, c at 10 + 20 = 30, skipping
            // hidden's 40; the height is 10 + 20 + 30 = 60.
            Assert.Equal(new[] { 0f, 10f, 30f }, new[] { a.Rect.y, b.Rect.y, c.Rect.y });
            Assert.Equal(60f, list.Rect.height);

            // A child that grows moves the ones after it and the list's own size.
            b.RectInLCS = new Rect(0, 0, 200, 50);
            // b grows from 20 to 50, so c moves to 10 + 50 = 60 and the list to 10 + 50 + 30 = 90,
            // with no second CommitChanges.
            Assert.Equal(60f, c.Rect.y);
            Assert.Equal(90f, list.Rect.height);
        }
    }

    [Fact]
    public void AttributeSlotIsSharedDownTheSubtreeUntilANodeTakesItsOwn()
    {
        using (var game = new Game())
        {
            UINode area = UINode.Create(Root("core"), "area", new Rect(0, 0, 300, 200));
            UINode child = UINode.Create(area, "child", new Rect(0, 0, 100, 100));
            // Enabled after child exists but before grandchild is made, so the test covers nodes
            // that were already linked and nodes added later.
            area.EnableAttribute(UIAttributeClipping.ID);
            UINode grandchild = UINode.Create(child, "grandchild", new Rect(0, 0, 50, 50));

            UIAttribute clip = area.GetAttribute(UIAttributeClipping.ID);
            Assert.Same(area, clip.Root);
            Assert.Same(clip, child.GetAttribute(UIAttributeClipping.ID));
            Assert.Same(clip, grandchild.GetAttribute(UIAttributeClipping.ID));
            // References counts the nodes sharing the slot: area, child and grandchild.
            Assert.Equal(3, clip.References);
            // The UIClipArea component is present exactly when AppConfig supports the stencil
            // buffer.
            Assert.Equal(AppConfig.SUPPORT_STENCIL_BUFFER, area.GetComponent<UIClipArea>() != null);

            // The child's own clip goes to its subtree; giving it up hands the area's back.
            child.EnableAttribute(UIAttributeClipping.ID);
            Assert.Same(child, grandchild.GetAttribute(UIAttributeClipping.ID).Root);
            // Child and grandchild now hold child's slot, so only area stays on the first one.
            Assert.Equal(1, clip.References);
            child.EnableAttribute(UIAttributeClipping.ID, false);
            Assert.Same(clip, grandchild.GetAttribute(UIAttributeClipping.ID));

            // A node moved out of the area drops the shared slot.
            area.UnlinkChild(child);
            Assert.Null(child.GetAttribute(UIAttributeClipping.ID));
            Assert.Null(grandchild.GetAttribute(UIAttributeClipping.ID));
            // Unlinking takes child and grandchild off the count, leaving area alone.
            Assert.Equal(1, clip.References);
        }
    }

    [Fact]
    public void RemovedImageIsParkedAndReusedAsANewOne()
    {
        using (var game = new Game())
        {
            UINode root = Root("core");
            UIImage first = UIImage.Create(root, "first", new Rect(5, 5, 40, 40), UIRender.GetStyle("blank_image"));
            first.Color = Color.red;
            first.Remove();
            // One frame passes before first is checked: it then reads as null and no longer
            // appears among root's children.
            game.Step();
            Assert.True(first.IsNULL());
            Assert.Empty(root.GetChilds());

            UIImage second = UIImage.Create(root, "second", new Rect(50, 60, 20, 10), UIRender.GetStyle("blank_image"));
            // The new image is the same object as the removed one; name, rect and parent are set
            // anew, and the color is back to white, not red.
            Assert.Same(first, second);
            Assert.True(second.IsNotNULL());
            Assert.Equal("second", second.name);
            Assert.Equal(new Rect(50, 60, 20, 10), second.Rect);
            Assert.Equal(Color.white, second.Color);
            Assert.Same(second, root.GetChilds()[0]);
        }
    }

    [Fact]
    public void RemovedNodeReadsAsNullAndLeavesItsParent()
    {
        using (var game = new Game())
        {
            UINode root = Root("core");
            UINode node = UINode.Create(root, "node", new Rect(0, 0, 10, 10));
            UINode inner = UINode.Create(node, "inner", new Rect(0, 0, 5, 5));
            bool told = false;
            node.OnRemove += n => told = true;

            // Remove marks node and its subtree as null at once; told is checked only after a Step
            // has run a frame.
            node.Remove();
            Assert.True(node.IsNULL());
            Assert.True(inner.IsNULL());
            Assert.Empty(root.GetChilds());
            game.Step();
            Assert.True(node.IsNULL());
            Assert.True(told);
            Assert.True(root.IsNotNULL());
        }
    }
}
