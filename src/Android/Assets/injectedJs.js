// Annotates the page through NativeBridge and lets the reader tap a word to edit it.
var chineseAnno = (function () {
    var editing = null;
    var chinese = /[\u3400-\u4dbf\u4e00-\u9fff]/;

    function escapeHtml(text) {
        return text.replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;');
    }

    // text nodes with Chinese in them that are not annotated yet
    function textNodes(root) {
        var found = [];
        var walker = document.createTreeWalker(root, 4);
        while (walker.nextNode()) {
            var node = walker.currentNode;
            var parent = node.parentNode;
            if (chinese.test(node.data) && !parent.closest('.ca-word, script, style, title')) {
                found.push(node);
            }
        }
        return found;
    }

    function replaceWithHtml(node, html) {
        var holder = document.createElement('div');
        holder.innerHTML = html;
        var fragment = document.createDocumentFragment();
        while (holder.firstChild) {
            fragment.appendChild(holder.firstChild);
        }
        node.parentNode.replaceChild(fragment, node);
    }

    // the page without the styles and scripts the app put into it
    function save() {
        var root = document.documentElement.cloneNode(true);
        ['ca-script', 'ca-style', 'ca-customStyles', 'ca-bible'].forEach(function (id) {
            var element = root.querySelector('#' + id);
            if (element) {
                element.parentNode.removeChild(element);
            }
        });
        NativeBridge.savePage('<!DOCTYPE html>' + root.outerHTML);
    }

    // puts the words of an element back as plain text
    function unannotate(root) {
        var words = root.querySelectorAll('.ca-word');
        for (var i = 0; i < words.length; i++) {
            words[i].parentNode.replaceChild(document.createTextNode(words[i].getAttribute('data-word')), words[i]);
        }
        root.normalize();
    }

    function annotateNodes(nodes) {
        nodes.forEach(function (node) {
            replaceWithHtml(node, NativeBridge.annotate(escapeHtml(node.data)));
        });
    }

    function annotateAll() {
        var nodes = textNodes(document.body);
        var done = 0;
        NativeBridge.showProgress(nodes.length);
        function next() {
            if (done === nodes.length) {
                NativeBridge.hideProgress();
                save();
                return;
            }
            var html = NativeBridge.annotate(escapeHtml(nodes[done].data));
            if (html === null) {
                NativeBridge.hideProgress();
                return;
            }
            replaceWithHtml(nodes[done], html);
            done++;
            NativeBridge.updateProgress(done);
            setTimeout(next, 0);
        }
        next();
    }

    // the text right after the word being edited, as a text node
    function nextText() {
        var next = editing.nextSibling;
        if (next && next.nodeType === 1 && next.classList.contains('ca-word')) {
            var text = document.createTextNode(next.getAttribute('data-word'));
            next.parentNode.replaceChild(text, next);
            return text;
        }
        return next && next.nodeType === 3 && chinese.test(next.data.charAt(0)) ? next : null;
    }

    document.addEventListener('click', function (e) {
        var word = e.target.closest('.ca-word');
        if (word) {
            e.preventDefault();
            editing = word;
            var link = word.closest('a');
            NativeBridge.editWord(word.getAttribute('data-word'), link ? link.href : null);
        }
    });

    return {
        init: function () {
            NativeBridge.pageLoaded(document.documentElement.outerHTML);
        },
        annotateAll: annotateAll,
        reannotate: function () {
            unannotate(document.body);
            annotateAll();
        },
        changeWord3Line: function (word, formatted, all) {
            var words = all ? document.querySelectorAll('.ca-word[data-word="' + word + '"]') : [editing];
            for (var i = 0; i < words.length; i++) {
                replaceWithHtml(words[i], formatted);
            }
            save();
        },
        splitLastCharacter: function () {
            var word = editing.getAttribute('data-word');
            if (word.length > 1) {
                replaceWithHtml(editing, NativeBridge.annotateWord(word.slice(0, -1)) + NativeBridge.annotateWord(word.slice(-1)));
                save();
            }
        },
        combineWithNextCharacter: function () {
            var next = nextText();
            if (next) {
                var word = editing.getAttribute('data-word') + next.data.charAt(0);
                next.data = next.data.substring(1);
                replaceWithHtml(editing, NativeBridge.annotateWord(word));
                annotateNodes(textNodes(next.parentNode));
                save();
            }
        },
        reannotateEditingWordParent: function () {
            var parent = editing.parentNode;
            unannotate(parent);
            annotateNodes(textNodes(parent));
            save();
        }
    };
})();
