// Called by the About and FAQ pages once their accordions are in the page. A click on a title
// (data-toggle="collapse") shows or hides the answer its data-target names, and hides the other
// answers of the same data-parent, so one question is open at a time.
function PageLoaded() {
    document.querySelectorAll('[data-toggle="collapse"]').forEach(function (title) {
        title.onclick = function () {
            var target = document.querySelector(title.getAttribute('data-target'));
            var parent = target.getAttribute('data-parent');
            var open = !target.classList.contains('show');

            document.querySelectorAll('[data-parent="' + parent + '"]').forEach(function (answer) {
                answer.classList.remove('show');
            });
            target.classList.toggle('show', open);

            document.querySelectorAll('[data-toggle="collapse"]').forEach(function (other) {
                var answer = document.querySelector(other.getAttribute('data-target'));
                other.classList.toggle('collapsed', !answer.classList.contains('show'));
            });
        };
    });
}
