using System.Xml.Linq;

public abstract class XmlDocumentBase
{
	internal readonly XObject node;

	protected XmlDocumentBase(XObject node)
	{
		this.node = node;
	}
}

public sealed class XmlAttributeNode : XmlDocumentBase
{
	public XmlAttributeNode(string name, object value) : base(new XAttribute(name, value))
	{
	}
}

public sealed class XmlElementWrapper : XmlDocumentBase
{
	public XmlElementWrapper(string name, XmlDocumentBase[] children) : base(new XElement(name))
	{
		foreach (var child in children) {
			AddChild(child);
		}
	}

	public void AddChild(XmlDocumentBase child)
	{
		((XElement)node).Add(child.node);
	}

	public void Save(string path)
	{
		((XElement)node).Save(path);
	}
}
