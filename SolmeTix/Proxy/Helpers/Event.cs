using System;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Helpers {
	/// <summary>
	/// Describes an event for a dynamic type as a pair of add and remove methods that are kept in
	/// step for visibility, virtuality and parameter type.
	/// </summary>
	public class Event : MemberBase<Event> {
		protected Method Adder { get; set; }
		protected Method Remover { get; set; }
		protected Type EventType { get; set; }
		protected Type InterfaceImplType { get; set; }
		protected bool Overrides { get; set; }

		public Event(string name)
			: base(name) {
			Adder = new Method("add_{0}".FormatWith(name), MethodAttributes.SpecialName);
			Remover = new Method("remove_{0}".FormatWith(name), MethodAttributes.SpecialName);
			EventType = typeof(object);
			// Set only by Implements. While null, the event is defined under its plain name.
			InterfaceImplType = null;
		}

		protected override void SetStatic() {
			Adder.Static();
			Remover.Static();
			// A static event cannot be an explicit interface implementation, so any interface
			// binding is cleared.
			InterfaceImplType = null;
		}

		protected override void SetPublic() {
			Adder.Public();
			Remover.Public();
		}

		protected override void SetPrivate() {
			Adder.Private();
			Remover.Private();
		}

		protected override void SetProtected() {
			Adder.Protected();
			Remover.Protected();
		}

		protected override void SetInternal() {
			Adder.Internal();
			Remover.Internal();
		}

		/// <summary>
		/// Событие является виртуальным. Может быть переопределено в
		/// классах-наследниках.
		/// </summary>
		public Event Virtual() {
			Overrides = false;
			Adder.Virtual();
			Remover.Virtual();
			return this;
		}

		/// <summary>
		/// Событие является абстрактным. Могут быть наследники.
		/// </summary>
		public Event Abstract() {
			Overrides = false;
			Adder.Abstract();
			Remover.Abstract();
			return this;
		}

		/// <summary>
		/// Событие переопределяет виртуальное событие базового класса.
		/// </summary>
		public Event Override() {
			Overrides = true;
			Adder.Override();
			Remover.Override();
			return this;
		}

		/// <summary>
		/// Событие принадлежит указанному интерфейсу.
		/// </summary>
		/// <param name="interfaceType">
		/// Интерфейс, которому принадлежит событие.
		/// </param>
		public Event Implements(Type interfaceType) {
			// GetEvent returns null when the interface has no event of this name, and the next use
			// then throws.
			var interfaceEvent = interfaceType.GetEvent(Name);
			Adder.Implements(interfaceType);
			Remover.Implements(interfaceType);
			// The delegate type comes from the interface event, so the accessor signatures match
			// it.
			OfType(interfaceEvent.EventHandlerType);
			Overrides = false;
			InterfaceImplType = interfaceType;
			return this;
		}

		/// <summary>
		/// Тип делегата события.
		/// </summary>
		/// <param name="eventType">
		/// Тип делегата события.
		/// </param>
		public Event OfType(Type eventType) {
			Guard.Null(() => eventType);
			// Guard.If rejects void, since it cannot be a delegate type.
			Guard.If(eventType == typeof(void), () => eventType);
			EventType = eventType;
			// WithParameters replaces the accessor signature each time, so the last OfType call
			// decides the type.
			Adder.WithParameters(new Parameter("value").OfType(EventType));
			Remover.WithParameters(new Parameter("value").OfType(EventType));
			return this;
		}

		/// <summary>
		/// Тип делегата события.
		/// </summary>
		/// <typeparam name="T">
		/// Тип делегата события.
		/// </typeparam>
		public Event OfType<T>() {
			return OfType(typeof(T));
		}

		/// <summary>
		/// Тело адердера.
		/// </summary>
		public Event WithAdderBody(Action<ILGenerator> generateAdder) {
			Adder.WithBody(generateAdder);
			return this;
		}

		/// <summary>
		/// Тело ремувер.
		/// </summary>
		public Event WithRemoverBody(Action<ILGenerator> generateRemover) {
			Remover.WithBody(generateRemover);
			return this;
		}


		/// <summary>
		/// Вызывает метод TypeBuilder.DefineEvent для создания события в динамическом типе.
		/// Определяет методы-обертки событий.
		/// </summary>
		/// <param name="typeBuilder">TypeBuilder, в котором создается событие.</param>
		/// <returns>Описание созданного события.</returns>
		public virtual EventBuilder Define(TypeBuilder typeBuilder) {
			var eventName = Name;
			if(InterfaceImplType != null) {
				// An explicit interface implementation is named "Namespace.IFoo.Name", which keeps
				// it apart from a public event of the same name.
				eventName = "{0}.{1}".FormatWith(InterfaceImplType.FullName, Name);
			}
			var memberEvent = typeBuilder.DefineEvent(eventName, EventAttributes.None, EventType);
			var adder = typeBuilder.Define(Adder);
			memberEvent.SetAddOnMethod(adder);
			var remover = typeBuilder.Define(Remover);
			memberEvent.SetRemoveOnMethod(remover);
			return memberEvent;
		}
	}
}
