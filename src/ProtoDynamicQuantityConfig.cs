/*
 * Declares an empty class that carries no fields or serialization attributes.
 */
using ProtoBuf;

public class ProtoDynamicQuantityConfig
{
}
