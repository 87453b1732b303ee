/*
 * Base for builders that wrap another builder; subclasses add behaviour around calls to the held
 * inner builder and share its configuration record.
 */
using UnityEngine;


public abstract class AbstractTaskBuilderDecorator : AbstractOrderTaskBuilder
{
	protected AbstractOrderTaskBuilder _internalBuilder;
	
	/********************************
		INITIALIZATION	
	********************************/
	public AbstractTaskBuilderDecorator(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData)
	{
		_internalBuilder = internalBuilder;
	}
}
