/*
 * A typed list of ClapParseMessage items that adds no members of its own.
 */
using System.Collections.Generic;

namespace Clap.Core.ObjectModel {
    public class ClapParseMessageCollection : List<ClapParseMessage> {
    }
}
