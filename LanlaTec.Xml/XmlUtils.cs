/*
 * Builds XPath strings for nodes, runs XPath queries that take account of the document's
 * namespaces, and copies nodes into another document. GetFullPath walks up from a node to build an
 * absolute, position-subscripted path, and LookForNodes also uses it for debug logging.
 * LookForNodes registers the namespaces declared on the document element and rewrites unprefixed
 * steps so they match default-namespaced elements. Clone rebuilds supported node types through the
 * target document's factory methods, recursing for attributes and, on request, for children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using log4net;
using LanlaTec.Common.Exceptions;
using System.Text.RegularExpressions;

namespace LanlaTec.Xml
{
	public static class XmlUtils
	{
		public static readonly String XMLNS_ATTRIBUTE_NAME = "xmlns";
		/// <summary>
		/// The two-argument-plus-flag LookForNodes overload binds the document's default namespace
		/// to this prefix and writes it into the rewritten XPath.
		/// </summary>
		public static readonly String DEFAULT_NAMESPACE_PREFIX = "defpfx";
		#region " Private Items "
		/// <summary>
		/// Shared by every method here; LookForNodes checks the level flags before formatting so
		/// that disabled logging costs no path building.
		/// </summary>
		private static ILog _logger = LogManager.GetLogger("LanlaTec.Xml");
		#endregion
		#region " Properties "
		public static ILog Logger
		{
			get { return _logger; }
		}
		#endregion
		#region " Methods "
		/// <summary>
		///		Returns a string containing the full XPath to a given node.
		/// </summary>
		/// <param name="node">
		///		For documents, this returns the "/" root path.
		///		For non-documents, this returns a full xpath location to the node,
		///		including any document element prefix.
		/// </param>
		/// <returns></returns>
		public static String GetFullPath( XmlNode node )
		{
			if (node == null)
				throw new ArgumentNullException( "node" );
			// Nodes that are not in a document fail here, because a null owner is rejected just
			// below.
			XmlDocument ownerDocument = (
				( node.NodeType == XmlNodeType.Document ) ?
					( XmlDocument )node :
					node.OwnerDocument
			);
			if ( ownerDocument == null )
				throw new NullReferenceException(
					"There is no document associated with the supplied node!"
				);
			String fullPath = null;
			//If root/document element, just return "/"!
			if ( node == ownerDocument )
				fullPath = "/";
			else
			{
				// Walk up the hierarchy adding parent elements to the list.
				List<XmlNode> ancestors = new List<XmlNode>();
				XmlNode parent = node;
				// An attribute's ParentNode is null, so the walk must go through OwnerElement,
				// with the attribute itself kept as the last step.
				if ( node is XmlAttribute )
				{
					ancestors.Add( node );
					parent = ( ( XmlAttribute )node ).OwnerElement;
				}
				// The walk stops at the document or at a detached top node, so the list holds the
				// node first and its topmost ancestor last.
				do
				{
					ancestors.Add( parent );
					parent = parent.ParentNode;
				} while ( ( parent != null ) && ( parent != node.OwnerDocument ) );
				//Build the path we collected...
				StringBuilder sb = new StringBuilder();
				// The list is read backwards to write the root first; for example, attribute id on
				// the second b under root a gives "/a/b[2]/@id", and the document element gets no
				// subscript.
				for ( int ix = ancestors.Count() - 1; ix >= 0; ix-- )
				{
					parent = ancestors[ ix ];
					sb.Append( "/" );
					if ( parent.NodeType == XmlNodeType.Attribute )
					{
						sb.Append( "@" );
					}
					sb.Append( parent.Name );
					// Only subscript elements, not all nodes.
					if (
						( parent.ParentNode != parent.OwnerDocument ) &&
						( parent is XmlElement )
					)
					{
						// XPath positions are 1-based and count the elements of the same name only.
						int position = 1;
						// Counts matching elements before this one among the siblings, so the
						// subscript is the node's position among elements of the same name.
						for ( int ixChild = 0; ixChild < parent.ParentNode.ChildNodes.Count; ixChild++ )
						{
							XmlNode child = parent.ParentNode.ChildNodes.Item( ixChild );
							if ( child == parent )
							{
								sb.Append( "[" );
								sb.Append( position );
								sb.Append( "]" );
								break;
							}
							if ( ( child is XmlElement ) && ( child.Name == parent.Name ) )
							{
								position++;
							}
						}
					}
				}
				fullPath = sb.ToString();
			}
			return fullPath;
		}
		#region "LookForNodes"
		public static XmlNodeList LookForNodes( XmlNode node, String xpath, Boolean throwError )
		{
			return LookForNodes( node, xpath, DEFAULT_NAMESPACE_PREFIX, throwError );
		}
		public static XmlNodeList LookForNodes( XmlNode node, String xpath, String defaultNamespacePrefix,
											Boolean throwError )
		{
			if ( node == null )
				throw new ArgumentNullException( "node" );
			if ( String.IsNullOrEmpty( xpath ) )
				throw ExceptionsHelper.GetStringArgumentException( "xpath", xpath );
			if ( String.IsNullOrEmpty( defaultNamespacePrefix ) )
				throw ExceptionsHelper.GetStringArgumentException( "defaultNamespacePrefix", defaultNamespacePrefix );
			//See if we need to namespace-prefix the node paths...
			XmlNodeList nodes = null;
			XmlDocument owner = ( node.NodeType == XmlNodeType.Document ) ? ( XmlDocument )node : node.OwnerDocument;
			// Without a document element no query runs, nodes stays null, and the call is handled
			// like an empty result below.
			if ( ( owner != null ) && ( owner.DocumentElement != null ) )
			{
				XmlNamespaceManager nsmgr = new XmlNamespaceManager( owner.NameTable );
				foreach ( XmlAttribute attr in owner.DocumentElement.Attributes )
				{
					//Need to find-and-replace XPath nodes to make 'em apply to namespaced elements...
					if ( attr.LocalName.Equals( XMLNS_ATTRIBUTE_NAME ) )
					{
						nsmgr.AddNamespace( defaultNamespacePrefix, attr.Value );
						// Inserts the prefix before each step that begins at the start or after a
						// slash, starts with a word character and has no prefix yet; "a/p:b"
						// becomes "defpfx:a/p:b", while "@id" and "*" stay as they are.
						xpath = Regex.Replace( xpath, @"(?<=/|^)(?=\w)(?!\w+:)", defaultNamespacePrefix + ":" );
					}
					//XPath must be enclosed in any "xmlns" declarations
					else if ( attr.Prefix.Equals( XMLNS_ATTRIBUTE_NAME ) )
						nsmgr.AddNamespace( attr.LocalName, attr.Value );
				}
				if ( Logger.IsDebugEnabled )
					Logger.DebugFormat(
						"Processing XPath \"{0}\" on node \"{1}\"...",
						xpath,
						GetFullPath( node )
					);
				nodes = node.SelectNodes( xpath, nsmgr );
			}
			//If we come up with no results, return null to signify that
			if ( ( nodes == null ) || ( nodes.Count == 0 ) )
			{
				if ( throwError )
				{
					//Throw a somewhat specific exception that's easy to catch...
					throw new XmlException( GetXPathDidNotFindNodesExMessage( xpath ) );
				}
				if ( Logger.IsErrorEnabled )
					Logger.Error( GetXPathDidNotFindNodesExMessage( xpath ) );
				// An empty list is turned into null, so callers that pass false must test for null
				// rather than for a zero count.
				nodes = null;
			}
			else
			{
				if ( Logger.IsDebugEnabled )
					Logger.DebugFormat( "XPath \"{0}\" returned {1} node(s)", xpath, nodes.Count );
			}
			return nodes;
		}
		public static String GetXPathDidNotFindNodesExMessage( string xpath )
		{
			return String.Format( "The XPath \"{0}\" did not return any nodes!", xpath );
		}
		#endregion
		#region" Cloning "
		public static XmlNode Clone( XmlNode node, Boolean deep )
		{
			return Clone( node.OwnerDocument, node, deep );
		}
		/// <summary>
		/// Only the target document's factory methods are used, so the copy belongs to newOwner and
		/// still has to be inserted by the caller.
		/// </summary>
		public static XmlNode Clone( XmlDocument newOwner, XmlNode node, Boolean deep )
		{
			XmlNode clone = null;
			String prefix = null;
			String nsURI = null;
			// An unprefixed node takes the document element's prefix and namespace URI, so copies
			// of plain nodes join the target root's namespace; prefixed nodes keep their own.
			if (
				( newOwner.DocumentElement != null ) &&
					String.IsNullOrEmpty( node.Prefix )
				)
			{
				prefix = newOwner.DocumentElement.Prefix;
				nsURI = newOwner.DocumentElement.NamespaceURI;
			}
			else
			{
				prefix = node.Prefix;
				nsURI = node.NamespaceURI;
			}
			switch ( node.NodeType )
			{
				case XmlNodeType.Attribute:
					if ( !String.IsNullOrEmpty( prefix ) )
						clone = newOwner.CreateAttribute( prefix, node.LocalName, nsURI );
					else
						clone = newOwner.CreateAttribute( node.LocalName );
					clone.Value = node.Value;
					break;
				case XmlNodeType.CDATA:
					clone = newOwner.CreateCDataSection( ( ( XmlCDataSection )node ).Data );
					break;
				case XmlNodeType.Comment:
					clone = newOwner.CreateComment( ( ( XmlComment )node ).Data );
					break;
				case XmlNodeType.Element:
					if ( !String.IsNullOrEmpty( prefix ) )
						clone = newOwner.CreateElement( prefix, node.LocalName, nsURI );
					else
						clone = newOwner.CreateElement( node.LocalName, nsURI );
					//Copy attributes...
					if ( node.Attributes != null )
					{
						// Attributes are copied whether or not deep is set; deep controls only the
						// child nodes.
						foreach ( XmlAttribute att in node.Attributes )
						{
							clone.Attributes.Append(
								( XmlAttribute )Clone( newOwner, att, deep )
							);
						}
					}
					//Recursively clone child nodes...
					if ( ( deep ) && ( node.HasChildNodes ) )
					{
						foreach ( XmlNode child in node.ChildNodes )
						{
							clone.AppendChild( Clone( newOwner, child, deep ) );
						}
					}
					break;
				case XmlNodeType.Text:
					clone = newOwner.CreateTextNode( ( ( XmlText )node ).InnerText );
					break;
				case XmlNodeType.XmlDeclaration:
					XmlDeclaration decl = ( XmlDeclaration )node;
					clone = newOwner.CreateXmlDeclaration( decl.Version, decl.Encoding, decl.Standalone );
					break;
				// Whitespace, processing instructions, entity references, documents and other
				// kinds end up here, so a deep clone fails if any descendant is one of them.
				default:
					throw new NotSupportedException( String.Format(
						"Cannot clone nodes from type \"{0}\"!",
						node.NodeType
					) );
			}
			return clone;
		}
		#endregion
		#endregion
	}
}
